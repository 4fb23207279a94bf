/*
 * Single-unit device that keeps sub-parameters in a second store keyed by sub-parameter ID,
 * alongside the base store. The sub-getter helpers register two kinds of handler. Setters take the
 * ID from the first payload byte and store the value from offset 2. Requests read the ID from a
 * two-byte request and reply with the stored value as a data packet. The typed UpdateData and
 * RetrieveData overloads give access to the same store by ID.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
   using System;
   using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;

   public abstract class GenericDeviceType2 : GenericDeviceBase
   {
      #region Construction
      /// <summary>
      /// Always a TCUBE over a pipe transport with no index list, so the base store gets a single
      /// entry at DeviceAddress.
      /// </summary>
      protected GenericDeviceType2(GenericDeviceBase.LookupID simulationTypeID, String deviceName, Int64 deviceID, String serialNumber, Int32 hardwareVersion = 1)
         : base(DeviceConstants.ModelTypes.TCUBE, simulationTypeID, deviceName, deviceID, serialNumber, hardwareVersion, null, new TransportInfo(CommsModeType.PipeServer))
      {
         // Construct the sub-parameters
         this.ParameterStore2 = new ParameterStoreType2((int)deviceID);
      }
      #endregion

      #region Properties
      protected ParameterStoreType2 ParameterStore2
      {
         get;
         private set;
      }
      #endregion

      #region Public Methods
      /// <summary>
      /// Reports one bay and one channel.
      /// </summary>
      public override String GetDefinition()
      {
         return String.Format("{0},{1},1,1,False", DeviceType, DeviceName);
      }
      #endregion

      #region Protected Methods
      /// <summary>
      /// The getter ID only names the reply. This class's store and retrieve methods key the value
      /// by sub-parameter ID alone, ignoring getter and bay, so getters that send the same ID share
      /// one value.
      /// </summary>
      protected void AddSubGetterSetter(DeviceConstants.Getters getValue, DeviceConstants.Setters setValue, DeviceConstants.Requests requestValue)
      {
         if (setValue != DeviceConstants.Setters.NULL
             && getValue != DeviceConstants.Getters.NULL)
         {
            DeviceConstants.SubParameters paramID;
            // The sub-parameter ID returned by the store is not needed when there is no callback.
            this.AddSetter(setValue, (cmd, destination, bytes) => { return StoreSubParameter(getValue, destination, bytes, out paramID); });
         }

         if (requestValue != DeviceConstants.Requests.NULL
             && getValue != DeviceConstants.Getters.NULL)
         {
            this.AddRequest(requestValue, (cmd, destination, bytes) => { return ProcessSubRequest(getValue, destination, bytes); });
         }
      }

      /// <summary>
      /// doOnSet receives the sub-parameter ID that was stored, and runs only when the store
      /// reports success.
      /// </summary>
      protected void AddSubGetterSetter(DeviceConstants.Getters getValue, DeviceConstants.Setters setValue, DeviceConstants.Requests requestValue, Func<Byte, DeviceConstants.Getters, DeviceConstants.SubParameters, bool> doOnSet)
      {
         if (setValue != DeviceConstants.Setters.NULL
             && getValue != DeviceConstants.Getters.NULL)
         {
            this.AddSetter(setValue, (cmd, destination, bytes) => {

               DeviceConstants.SubParameters paramID;

               var updated = StoreSubParameter(getValue, destination, bytes, out paramID);

               if (updated)
               {
                  doOnSet?.Invoke(destination, getValue, paramID);
                  return true;
               }

               return false;
            });
         }

         if (requestValue != DeviceConstants.Requests.NULL
             && getValue != DeviceConstants.Getters.NULL)
         {
            this.AddRequest(requestValue, (cmd, destination, bytes) => { return ProcessSubRequest(getValue, destination, bytes); });
         }
      }

      /// <summary>
      /// Replies as a data packet combining the stored value with the two request bytes. Returns
      /// false when nothing is found.
      /// </summary>
      private Boolean ProcessSubRequest(DeviceConstants.Getters command, Byte destination, Byte[] parameterData)
      {
         #region Code
         Byte[] bytes = RetrieveSubParameter(command, destination, parameterData);

         if (bytes != null)
         {
            this.WriteByteArrayMessage((UInt16)command, destination, Utilities.JoinTo(bytes, Utilities.Subset(parameterData, 0, 2)));
            return true;
         }

         return false;
         #endregion
      }

      /// <summary>
      /// Only the two-byte header form is accepted. Its first byte is the sub-parameter ID, and the
      /// bay is not used.
      /// </summary>
      private Byte[] RetrieveSubParameter(DeviceConstants.Getters command, Byte bay, Byte[] parameterData)
      {
         #region Code

         if (parameterData.Length == 2)
         {
            return this.ParameterStore2.RetrieveSubParameter((DeviceConstants.SubParameters)parameterData[0]);
         }

         return null;

         #endregion
      }

      /// <summary>
      /// Needs more than two bytes: the first is the sub-parameter ID, the second is skipped, and
      /// the value starts at offset 2. paramID stays 0 when the payload is too short.
      /// </summary>
      virtual protected Boolean StoreSubParameter(DeviceConstants.Getters command, Byte bay, Byte[] parameterData, out DeviceConstants.SubParameters paramID)
      {
         paramID = (DeviceConstants.SubParameters)0;

         if (parameterData.Length > 2)
         {
            paramID = (DeviceConstants.SubParameters)parameterData[0];
            return this.ParameterStore2.StoreSubParameter(paramID, Utilities.Subset(parameterData, 2, -1));
         }

         return false;
      }
      #endregion

      #region Public Methods

      /// <summary>
      /// With newData false, the value is stored only when the existing entry has the same byte
      /// size. With newData true, a value of any size is stored.
      /// </summary>
      public Boolean UpdateData<T>(DeviceConstants.SubParameters subID, T data, Boolean newData = false) where T : struct
      {
         #region Code

         var bytes = Utilities.SerializeMessage<T>(data);

         if (bytes != null && bytes.Length != 0)
         {
            if (newData)
            {
               return this.ParameterStore2.StoreSubParameter(subID, bytes);
            }
            else
            {
               if (this.ParameterStore2.Size(subID) == bytes.Length)
               {
                  return this.ParameterStore2.StoreSubParameter(subID, bytes);
               }
            }
         }

         return false;

         #endregion
      }

      /// <summary>
      /// Returns null unless the entry exists and its size equals Marshal.SizeOf(T).
      /// </summary>
      public T? RetrieveData<T>(DeviceConstants.SubParameters subID) where T : struct
      {
         #region Code

         if (this.ParameterStore2.Exists(subID))
         {
            Type type = typeof(T);
            var size = System.Runtime.InteropServices.Marshal.SizeOf(type);

            if (this.ParameterStore2.Size(subID) == System.Runtime.InteropServices.Marshal.SizeOf(type))
            {
               var bytes = this.ParameterStore2.RetrieveSubParameter(subID);

               return Utilities.DeserializeMsg<T>(bytes);
            }
         }

         return null;
         #endregion
      }
      #endregion
   }
}
