/*
 * Extends the base device with bays and per-channel parameters. The constructor creates a store
 * for the general address and one for each bay address and channel. The WithChannel helpers
 * register setters and requests whose payload begins with a channel number: setters split that
 * channel from the value before storing, and requests read the channel from the request bytes and
 * echo it back with the stored value. GetDefinition reports the bay and channel counts.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;

   public abstract class GenericDeviceType1 : GenericDeviceBase
   {
      #region Constants

      /// <summary>
      /// GeneralAddress addresses the controller itself, and bays sit at BayAddressBase plus the
      /// bay number, so BayAddress1 to BayAddress3 correspond to bays 1 to 3.
      /// </summary>
      public const Byte GeneralAddress = 0x11;

      public const Byte BayAddressBase = 0x20;

      public const Byte BayAddress1 = 0x21;

      public const Byte BayAddress2 = 0x22;

      public const Byte BayAddress3 = 0x23;
      #endregion


      #region Construction
      /// <summary>
      /// Bay and channel numbers start at 1. For example, 2 bays with 3 channels create stores at
      /// 0x21 and 0x22 for channels 1 to 3 each, and zero bays leaves only the general store.
      /// </summary>
      protected GenericDeviceType1(DeviceConstants.ModelTypes modelType, 
                                   GenericDeviceBase.LookupID simulationTypeID, 
                                   String deviceName, 
                                   Int64 deviceID, 
                                   String serialNumber, 
                                   Int32 bays, 
                                   Int32 channels,
                                   Int32 hardwareVersion,
                                   List<int> indexes,
                                   TransportInfo transportInfo) 
         : base(modelType, simulationTypeID, deviceName, deviceID, serialNumber, hardwareVersion, indexes, transportInfo)
      {
         this.Bays = bays;
         this.Channels = channels;

         this.ParameterStore.CreateStore(GenericDeviceType1.GeneralAddress); // base device

         for (Int32 bay = 1; bay <= bays; bay++)
         {
            for (Int32 channel = 1; channel <= channels; channel++)
            {
               this.ParameterStore.CreateStore((int)GenericDeviceType1.BayAddressBase + bay, channel);
            }
         }
      }
      #endregion

      #region Public Methods
      public override String GetDefinition()
      {
         return String.Format("{0},{1},{2},{3},False", DeviceType, DeviceName, Bays, Channels);
      }
      #endregion
      #region Protected Properties
      public Int32 Bays { get; private set; }

      public Int32 Channels { get; private set; }
      #endregion

      #region Overrides
      /// <summary>
      /// Adds the rack bay query to the common handlers registered by the base class.
      /// </summary>
      protected override void InitializeCommandHandlers()
      {
         base.InitializeCommandHandlers();

         this.AddAction(DeviceConstants.Commands.TLI_REQ_RACK_BAYUSED, (cmd, destination, bytes) => { return this.GetSimulation<SimulatorBase>(destination).SendRackBayUsed(cmd, destination, bytes); });

      }
      #endregion

      #region Protected Methods

      /// <summary>
      /// Channel-indexed counterpart of AddGetterSetter: values are stored and read per channel
      /// within the addressed bay.
      /// </summary>
      protected void AddGetterSetterWithChannel(DeviceConstants.Getters getValue, DeviceConstants.Setters setValue, DeviceConstants.Requests requestValue)
      {
         if (setValue != DeviceConstants.Setters.NULL && getValue != DeviceConstants.Getters.NULL)
         {
            this.AddSetter(setValue, (cmd, destination, bytes) =>
            {
               return StoreParameterWithChannel(getValue, destination, bytes);
            });
         }

         if (requestValue != DeviceConstants.Requests.NULL && getValue != DeviceConstants.Getters.NULL)
         {
            this.AddRequest(requestValue, (cmd, destination, bytes) =>
            {
               return ProcessRequest(getValue, destination, bytes);
            });
         }

         // Request but no setter
         if (requestValue != DeviceConstants.Requests.NULL && getValue == DeviceConstants.Getters.NULL)
         {
            this.AddRequest(requestValue, (cmd, destination, bytes) =>
            {
               return IgnoreRequest(requestValue);
            });
         }
      }

      /// <summary>
      /// Removes both handlers so that a derived class can register new ones for the same commands,
      /// which the Add methods would otherwise ignore.
      /// </summary>
      protected void RemoveGetterSetter( DeviceConstants.Setters setValue, DeviceConstants.Requests requestValue)
      {
         if (setValue != DeviceConstants.Setters.NULL)
         {
            RemoveSetter(setValue);
         }

         if (requestValue != DeviceConstants.Requests.NULL)
         {
            RemoveRequest(requestValue);
         }
      }

      /// <summary>
      /// doOnSet runs only when the channel value was stored. A NULL getter registers nothing here,
      /// not even an ignoring request.
      /// </summary>
      protected void AddGetterSetterWithChannel(DeviceConstants.Getters getValue, DeviceConstants.Setters setValue, DeviceConstants.Requests requestValue, Func<Byte, DeviceConstants.Getters, bool> doOnSet)
      {
         if (setValue != DeviceConstants.Setters.NULL && getValue != DeviceConstants.Getters.NULL)
         {
            this.AddSetter(setValue, (cmd, destination, bytes) =>
            {
               var updated = StoreParameterWithChannel(getValue, destination, bytes);

               if (updated)
               {
                  doOnSet?.Invoke(destination, getValue);
                  return true;
               }

               return false;
            });
         }

         if (requestValue != DeviceConstants.Requests.NULL && getValue != DeviceConstants.Getters.NULL)
         {
            this.AddRequest(requestValue, (cmd, destination, bytes) =>
            {
               return ProcessRequest(getValue, destination, bytes);
            });
         }

      }

      /// <summary>
      /// Looks up the channel value and echoes the request's channel bytes with it. A one-byte
      /// value is combined with the first request byte into a header-only reply. Longer values are
      /// combined with the first two request bytes into a data packet. Returns false when no value
      /// is found.
      /// </summary>
      protected virtual Boolean ProcessRequest(DeviceConstants.Getters command, Byte destination, Byte[] parameterData)
      {
         #region Code
         Byte[] bytes = RetrieveParameter(command, destination, parameterData);

         if (bytes != null)
         {
            // If the parameter length is 1 then 2 params are given from a header message other it is data message
            if (bytes.Length == 1)
            {
               this.WriteHeaderMessage((UInt16)command, destination, Utilities.JoinTo(bytes, Utilities.Subset(parameterData, 0, 1)));
            }
            else
            {
               this.WriteByteArrayMessage((UInt16)command, destination, Utilities.JoinTo(bytes, Utilities.Subset(parameterData, 0, 2)));
            }

            return true;
         }

         return false;

         #endregion
      }

      /// <summary>
      /// A two-byte header-form request takes its channel from the first byte only. Longer payloads
      /// give a little-endian 16-bit channel; for example, bytes 0x02, 0x01 select channel 0x0102.
      /// Fewer than two bytes return null.
      /// </summary>
      protected Byte[] RetrieveParameter(DeviceConstants.Getters command, Byte bay, Byte[] parameterData)
      {
         #region Code

         if (parameterData.Length == 2)
         {
            return this.ParameterStore.RetrieveParameter(command, bay, parameterData[0]);
         }
         else if (parameterData.Length > 2)
         {
            return this.ParameterStore.RetrieveParameter(command, bay, (((UInt16)parameterData[1]) * 0x100) + parameterData[0]);
         }

         return null;

         #endregion
      }

      /// <summary>
      /// Mirrors RetrieveParameter's channel rule. In a two-byte payload, the first byte is the
      /// channel and the value starts at offset 1. In a longer one, the first two bytes form the
      /// channel and the value starts at offset 2; the shift here and the multiply there give the
      /// same number. Shorter payloads store nothing and return false.
      /// </summary>
      protected Boolean StoreParameterWithChannel(DeviceConstants.Getters command, Byte bay, Byte[] parameterData)
      {
         #region Code

         if (parameterData.Length == 2)
         {
            return this.ParameterStore.StoreParameter(command, bay, parameterData[0], Utilities.Subset(parameterData, 1, -1));
         }
         else if (parameterData.Length > 2)
         {
            return this.ParameterStore.StoreParameter(command, bay, (((UInt16)parameterData[1]) << 8) + parameterData[0], Utilities.Subset(parameterData, 2, -1));
         }

         return false;

         #endregion
      }

      #endregion
   }
}
