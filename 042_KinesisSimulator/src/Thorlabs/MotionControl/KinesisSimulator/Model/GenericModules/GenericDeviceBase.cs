/*
 * Simulates a device endpoint. Text received from the transport is turned into bytes and split
 * into a command ID, a destination address and parameter bytes. The command is then dispatched to
 * a handler looked up in one of three dictionaries: setter, request or action. Setter handlers
 * write payloads into a ParameterStore keyed by getter ID and address. Request handlers read those
 * payloads back and reply through the header-only or data-packet writers, and action handlers
 * forward to SimulatorBase instances registered per address. Initialize must run before traffic
 * arrives, because until then the handler tables are empty and each command is only logged as
 * undefined.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
   using System;
   using System.Runtime.InteropServices;
   using System.Text;

   using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;
   using Thorlabs.MotionControl.Tools.Logging;
   using System.Collections.Generic;

   public abstract partial class GenericDeviceBase : SimulationServer
   {
      #region Constants

      /// <summary>
      /// Address of the base device. The constructor creates the device's own parameter stores at
      /// this address, and GetSimulation falls back to the simulator registered here when the
      /// requested address has none.
      /// </summary>
      public const byte DeviceAddress = 0x50;

      #endregion

      #region Definitions

      /// <summary>
      /// Packs a device ID and an item index into one integer as ItemIndex * 1000 + DeviceID. For
      /// example, 2045 splits into DeviceID 45 and ItemIndex 2 and converts back to 2045. The round
      /// trip holds only while DeviceID stays below 1000.
      /// </summary>
      public struct LookupID
      {
         #region Construction

         public LookupID(int deviceID)
         {
            DeviceID = (ushort)(deviceID % 1000);
            ItemIndex = (ushort)(deviceID / 1000);
         }

         public LookupID(ushort deviceID, ushort itemIndex)
         {
            DeviceID = deviceID;
            ItemIndex = itemIndex;
         }

         #endregion

         #region Properties
         public UInt16 DeviceID { get; }

         public UInt16 ItemIndex { get; }
         #endregion

         #region Conversion
         public static implicit operator LookupID(Int32 i)
         {
            return new LookupID(i);
         }

         public static implicit operator Int32(LookupID id)
         {
            return id.ItemIndex * 1000 + id.DeviceID;
         }
         #endregion
      }

      /// <summary>
      /// Short-form header, in which the two parameter bytes travel inside the header itself.
      /// DecodeString reads these fields from the first six bytes of a frame and uses this form
      /// whenever the destination byte is below 0x80.
      /// </summary>
      private struct HeaderMessage1
      {
         #region Public Fields

         public UInt16 command;  // Message ID
         public Byte param1;     // Param 1
         public Byte param2;     // Param 2
         public Byte destination;// Destination byte 
         public Byte source;     // Source byte 

         #endregion
      }

      /// <summary>
      /// Long-form header: parameters holds the length of the data packet that follows, and the
      /// destination carries the 0x80 flag. DecodeString copies the packet from offset 6, directly
      /// after this header.
      /// </summary>
      private struct HeaderMessage2
      {
         #region Public Fields

         public UInt16 command;  // Message ID
         public Int16 parameters; // Data packet size
         public Byte destination;// Destination byte
         public Byte source;     // Source byte

         #endregion
      }

      /// <summary>
      /// Long-form header with a 16-bit channel after the source. parameters still counts only the
      /// data bytes appended after the header, not the channel.
      /// </summary>
      private struct HeaderMessage3
      {
         #region Public Fields

         public UInt16 command;  // Message ID
         public Int16 parameters; // Data packet size
         public Byte destination;// Destination byte
         public Byte source;     // Source byte
         public UInt16 channel;  // Channel byte

         #endregion
      }

      #endregion

      #region Constructors

      /// <summary>
      /// Int32.Parse(serialNumber) throws for a non-numeric serial number before the constructor
      /// body runs. A null index list creates one store at DeviceAddress, a list creates one store
      /// per entry (each cast to Int16), and an empty list creates none.
      /// </summary>
      protected GenericDeviceBase(DeviceConstants.ModelTypes modelType, 
                                  GenericDeviceBase.LookupID simulationTypeID, 
                                  String deviceName, 
                                  Int64 deviceID, 
                                  String serialNumber, 
                                  Int32 hardwareVersion,
                                  List<int> indexes,
                                  TransportInfo transportInfo) 
         : base(Int32.Parse(serialNumber), transportInfo)
      {
         APTFormat = true;

         this.SimulationTypeID = simulationTypeID;
         this.ModelType = modelType;
         this.DeviceName = deviceName;
         this.DeviceID = deviceID;
         this.SerialNumber = serialNumber;
         this.HardwareVersion = hardwareVersion;

         // HostName stays null when the transport has no endpoint, and Simulation then reports a
         // null ComSpec.
         if (transportInfo.EndPoint != null)
         {
            this.HostName = transportInfo.EndPoint.Host.ToString() + ":" + transportInfo.EndPoint.PortNo.ToString();
         }

         // Construct the parameters dictionary

         this.ParameterStore = new ParameterStoreType1((int)deviceID);

         if (indexes == null)
         {
            this.ParameterStore.CreateStore(DeviceAddress);
         }
         else
         {
            foreach (int i in indexes)
            {
               Int16 index = (Int16)i;
               this.ParameterStore.CreateStore(DeviceAddress, index); // base device
            }
         }
      }

      #endregion

      #region Properties
      public String DeviceName { get; private set; }

      public String SerialNumber { get; private set; }

      public Int64 DeviceID { get; private set; }

      public LookupID SimulationTypeID { get; }

      public Int32 HardwareVersion { get; set; }

      public String HostName { get; set; }

      public DeviceConstants.ModelTypes ModelType { get; private set; }

      protected ParameterStoreType1 ParameterStore { get; private set; }

      #endregion

      #region Definition

      /// <summary>
      /// Handler tables filled by AddSetter, AddRequest and AddAction and read by ProcessCommand.
      /// Each maps a command enum to a delegate that takes the command, the destination address and
      /// the parameter bytes.
      /// </summary>
      private readonly Dictionary<DeviceConstants.Setters, Func<UInt16, Byte, Byte[], bool>> _setterCommands = new Dictionary<DeviceConstants.Setters, Func<UInt16, Byte, Byte[], bool>>();

      private readonly Dictionary<DeviceConstants.Requests, Func<UInt16, Byte, Byte[], bool>> _requestCommands = new Dictionary<DeviceConstants.Requests, Func<UInt16, Byte, Byte[], bool>>();

      private readonly Dictionary<DeviceConstants.Commands, Func<DeviceConstants.Commands, Byte, Byte[], bool>> _actionCommands = new Dictionary<DeviceConstants.Commands, Func<DeviceConstants.Commands, Byte, Byte[], bool>>();

      /// <summary>
      /// Simulators keyed by device address. AddSimulation overwrites any existing entry for the
      /// same address.
      /// </summary>
      private readonly Dictionary<Int32, SimulatorBase> _simulatorBases = new Dictionary<Int32, SimulatorBase>();
      #endregion

      #region Public Methods

      /// <summary>
      /// Fills the handler tables and then lets the derived class register its simulators. Neither
      /// step happens in the constructor, so the device answers nothing until this is called.
      /// </summary>
      public void Initialize()
      {
         InitializeCommandHandlers();

         InitializeSimulators();
      }

      public void Unititialize()
      {
         UninitializeSimulators();
      }

      /// <summary>
      /// DeviceType comes from the implicit LookupID-to-int conversion; for example, DeviceID 45
      /// with ItemIndex 2 is written as 2045.
      /// </summary>
      public virtual XmlSimulation Simulation()
      {
         var simulation = new XmlSimulation
         {
            DeviceType = (int)this.SimulationTypeID ,
            ID = this.DeviceID,
            SerialNo = this.SerialNumber,
            HardwareVersion = this.HardwareVersion,
            ComSpec = this.HostName,
         };

         return simulation;

      }
      #endregion

      #region Protected Properties
      public abstract int DeviceType { get; }

      public abstract String GetDefinition();

      public bool APTFormat
      {
         get;
         protected set;
      }
      #endregion

      #region Protected Methods

      /// <summary>
      /// Handles commands that need no simulation: the command is only logged, and false is
      /// returned just as for an unhandled command.
      /// </summary>
      protected bool CommandSink(DeviceConstants.Commands cmd, Byte destination)
      {
         EventLogManager.DefaultLogger.RecordInfo(DeviceID.ToString(), cmd.ToString() + ": Command accepted");
         return false;
      }

      /// <summary>
      /// Asks every registered simulator to stop its simulation and returns true in all cases.
      /// </summary>
      protected virtual bool UninitializeSimulators()
      {
         foreach (KeyValuePair<Int32, SimulatorBase> sim in this._simulatorBases)
         {
            sim.Value.UnitializeSimulation();
         }

         return true;
      }

      protected abstract bool InitializeSimulators();

      /// <summary>
      /// Registers or replaces the simulator that actions addressed to deviceAddress are forwarded
      /// to.
      /// </summary>
      protected void AddSimulation(Int32 deviceAddress, SimulatorBase simulator)
      {
         this._simulatorBases[deviceAddress] = simulator;
      }

      protected Int32 SimulatorCount
      {
         get { return this._simulatorBases.Count; }
      }

      /// <summary>
      /// Looks up the simulator for an address, falling back to the one at DeviceAddress when that
      /// address has none. Returns null when neither is registered or when the simulator found is
      /// not a T.
      /// </summary>
      protected T GetSimulation<T>(Int32 deviceAddress) where T : SimulatorBase
      {
         Int32 index = deviceAddress;

         if (!this._simulatorBases.ContainsKey(deviceAddress))
         {
            // that simulation is not availale
            // see if there a simulation for the device

            index = GenericDeviceBase.DeviceAddress;

            if (!this._simulatorBases.ContainsKey(index))
            {
               return null;
            }
         }

         return this._simulatorBases[index] as T;
      }

      /// <summary>
      /// Same lookup as GetSimulation, but T may be any class or interface, so a caller can obtain
      /// a simulator through an interface it implements. The result is null when the entry is not a
      /// T.
      /// </summary>
      protected T GetSimulationProvider<T>(Int32 deviceAddress) where T : class
      {
         Int32 index = deviceAddress;

         if (!this._simulatorBases.ContainsKey(deviceAddress))
         {
            // that simulation is not availale
            // see if there a simulation for the device
            index = GenericDeviceBase.DeviceAddress;

            if (!this._simulatorBases.ContainsKey(index))
            {
               return null;
            }
         }

         return this._simulatorBases[index] as T;
      }


      /// <summary>
      /// Registers the handlers common to every device. The Add methods keep the first registration
      /// for a key, so a derived override that calls this first must remove an entry before it can
      /// replace it. If an action's destination resolves to no simulator, the call on null throws,
      /// and ProcessCommand logs it as a processing error.
      /// </summary>
      protected virtual void InitializeCommandHandlers()
      {
         // Identify, start/stop messages, channel enable and set-host are forwarded to the
         // simulator at the destination address. Disconnect and stop-messages both stop update
         // messages.
         this.AddAction(DeviceConstants.Commands.TLI_CMD_IDENTIFY, (cmd, destination, bytes) => { return this.GetSimulation<SimulatorBase>(destination).Identify(cmd); });
         this.AddAction(DeviceConstants.Commands.TLI_CMD_DISCONNECT, (cmd, destination, bytes) => { return this.GetSimulation<SimulatorBase>(destination).StopUpdateMessages(cmd); });
         this.AddAction(DeviceConstants.Commands.TLI_CMD_START_MSG, (cmd, destination, bytes) => { return this.GetSimulation<SimulatorBase>(destination).StartUpdateMessages(cmd); });
         this.AddAction(DeviceConstants.Commands.TLI_CMD_STOP_MSG, (cmd, destination, bytes) => { return this.GetSimulation<SimulatorBase>(destination).StopUpdateMessages(cmd); });
         this.AddAction(DeviceConstants.Commands.TLI_CMD_CHANNELENABLE, (cmd, destination, bytes) => { return this.GetSimulation<SimulatorBase>(destination).EnableChannel(cmd, destination, bytes); });
         // Flash programming on and off are accepted with no effect beyond a log entry.
         this.AddAction(DeviceConstants.Commands.TLI_CMD_FLASH_PROGRAMMING, (cmd, destination, bytes) => { return this.CommandSink(cmd, destination); });
         this.AddAction(DeviceConstants.Commands.TLI_CMD_NO_FLASH_PROGRAMMING, (cmd, destination, bytes) => { return this.CommandSink(cmd, destination); });
         this.AddAction(DeviceConstants.Commands.TLI_CMD_SETHOST, (cmd, destination, bytes) => { return this.GetSimulation<SimulatorBase>(destination).StoreVersion(cmd, destination, bytes); });

         // Internal - GetSetRequest message

         this.AddGetterSetter(DeviceConstants.Getters.TLI_GETLEDSPEED, DeviceConstants.Setters.TLI_SETLEDSPEED, DeviceConstants.Requests.TLI_REQLEDSPEED);

         this.AddGetterSetter(DeviceConstants.Getters.TLI_GETMZ604INTERLOCK, DeviceConstants.Setters.TLI_SETMZ604INTERLOCK, DeviceConstants.Requests.TLI_REQMZ604INTERLOCK);

         this.AddGetterSetter(DeviceConstants.Getters.GET_DEVICEUNITS, DeviceConstants.Setters.SET_DEVICEUNITS, DeviceConstants.Requests.REQ_DEVICEUNITS);

         // Read-only entries: with Setters.NULL only the request handler is registered.
         this.AddGetterSetter(DeviceConstants.Getters.TLI_GETMODULEEXIST, DeviceConstants.Setters.NULL, DeviceConstants.Requests.TLI_REQMODULEEXIST);
         this.AddGetterSetter(DeviceConstants.Getters.TLI_GETCLIENTNUMREQS, DeviceConstants.Setters.NULL, DeviceConstants.Requests.TLI_REQCLIENTNUMREQS);
         this.AddGetterSetter(DeviceConstants.Getters.TLI_GETCLIENTLOGIN, DeviceConstants.Setters.NULL, DeviceConstants.Requests.TLI_REQCLIENTLOGIN);
      }

      /// <summary>
      /// Keeps the first handler registered for a command; later calls with the same key are
      /// ignored.
      /// </summary>
      protected void AddSetter(DeviceConstants.Setters command, Func<UInt16, Byte, Byte[], bool> func)
      {
         #region Code

         if (!this._setterCommands.ContainsKey(command))
            this._setterCommands.Add(command, func);

         #endregion
      }

      /// <summary>
      /// Does nothing when no handler is registered. Calling it before AddSetter lets a derived
      /// class replace a base registration.
      /// </summary>
      protected void RemoveSetter(DeviceConstants.Setters command)
      {
         #region Code

         if (this._setterCommands.ContainsKey(command))
            this._setterCommands.Remove(command);

         #endregion
      }

      /// <summary>
      /// Same first-registration-wins rule as AddSetter.
      /// </summary>
      protected void AddRequest(DeviceConstants.Requests command, Func<UInt16, Byte, Byte[], bool> func)
      {
         #region Code

         if (!this._requestCommands.ContainsKey(command))
            this._requestCommands.Add(command, func);

         #endregion
      }

      protected void RemoveRequest(DeviceConstants.Requests command)
      {
         #region Code

         if (this._requestCommands.ContainsKey(command))
            this._requestCommands.Remove(command);

         #endregion
      }

      protected void AddAction(DeviceConstants.Commands command, Func<DeviceConstants.Commands, Byte, Byte[], bool> func)
      {
         #region Code

         if (!this._actionCommands.ContainsKey(command))
            this._actionCommands.Add(command, func);

         #endregion
      }

      protected void RemoveAction(DeviceConstants.Commands command)
      {
         #region Code

         if (this._actionCommands.ContainsKey(command))
            this._actionCommands.Remove(command);

         #endregion
      }

      /// <summary>
      /// Wires a parameter to the protocol: the setter stores the incoming payload under the getter
      /// ID, and the request answers with what is stored under that same ID. A request with a NULL
      /// getter is registered to IgnoreRequest, so it is logged rather than reported as undefined.
      /// A NULL setter or getter registers no setter.
      /// </summary>
      protected void AddGetterSetter(DeviceConstants.Getters getValue, DeviceConstants.Setters setValue, DeviceConstants.Requests requestValue)
      {
         if (setValue != DeviceConstants.Setters.NULL && getValue != DeviceConstants.Getters.NULL)
         {
            this.AddSetter(setValue, (cmd, destination, bytes) =>
                                     {
                                        return StoreParameter(getValue, destination, bytes);
                                     });
         }

         if (requestValue != DeviceConstants.Requests.NULL && getValue != DeviceConstants.Getters.NULL)
         {
            this.AddRequest(requestValue, (cmd, destination, bytes) =>
                                          {
                                             return ProcessRequest(getValue, destination);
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
      /// Works like the three-argument overload, with two differences. doOnSet runs only after
      /// StoreParameter reports that a value was stored, and a request with a NULL getter gets no
      /// handler at all.
      /// </summary>
      protected void AddGetterSetter(DeviceConstants.Getters getValue, DeviceConstants.Setters setValue, DeviceConstants.Requests requestValue, Func<byte,DeviceConstants.Getters,bool> doOnSet)
      {
         if (setValue != DeviceConstants.Setters.NULL && getValue != DeviceConstants.Getters.NULL)
         {
            this.AddSetter(setValue, (cmd, destination, bytes) =>
                                     {
                                        var updated = StoreParameter(getValue, destination, bytes);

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
                                             return ProcessRequest(getValue, destination);
                                          });
         }

      }

      /// <summary>
      /// Stores the raw parameter bytes for the getter ID at the given bay address.
      /// </summary>
      protected bool StoreParameter(DeviceConstants.Getters command, Byte bay, Byte[] parameterData)
      {
         return this.ParameterStore.StoreParameter(command, bay, parameterData);
      }

      /// <summary>
      /// Pipe messages arrive as encoded text; Ethernet strings are turned back into bytes as
      /// Latin-1, one byte per character.
      /// </summary>
      protected override void ProcessReceivedMessage(String str)
      {
         #region Code

         // Stays null for any comms mode other than pipe or Ethernet, and the message is then
         // dropped.
         Byte[] data = null;

         switch (this._commsMode)
         {
            case CommsModeType.PipeServer: data = PipeBase.StringToBytes(str); break;
            case CommsModeType.Ethernet: data = Encoding.GetEncoding(28591).GetBytes(str); break;
         }

         // See if there's a command to process
         if (data == null || data.Length == 0)
            return;

         Byte destination;
         UInt16 command;

         // DecodeString returns null for frames shorter than a six-byte header, and such frames
         // are dropped.
         Byte[] bytes = DecodeString(data, out command, out destination);

         if (bytes != null)
         {
            // process the received command 
            this.ProcessCommand(command, destination, bytes);
         }

         #endregion
      }

      /// <summary>
      /// The order of the checks settles IDs defined in more than one enum: Setters win, then
      /// Requests, then Commands. Setter and request handlers receive the raw ID, action handlers
      /// the Commands value. Unknown IDs and IDs without a handler are logged as warnings, and any
      /// exception from a handler is logged as an error; all of these return false. Otherwise the
      /// handler's own result is returned.
      /// </summary>
      protected Boolean ProcessCommand(UInt16 cmdID, Byte destination, Byte[] data)
      {
         try
         {
            if (Enum.IsDefined(typeof(DeviceConstants.Setters), cmdID))
            {
               var cmd = (DeviceConstants.Setters)cmdID;

               if (_setterCommands.ContainsKey(cmd))
                  return this._setterCommands[cmd].Invoke(cmdID, destination, data);
               else
               {
                  EventLogManager.DefaultLogger.RecordWarning(1000, "Undefined Setter", this.SerialNumber, new Dictionary<String, Object>()
                            {
                              { "Cmd", cmdID.ToString("X4") }
                           });
               }
            }
            else if (Enum.IsDefined(typeof(DeviceConstants.Requests), cmdID))
            {
               var cmd = (DeviceConstants.Requests)cmdID;

               if (this._requestCommands.ContainsKey(cmd))
                  return this._requestCommands[cmd].Invoke(cmdID, destination, data);
               else
               {
                  EventLogManager.DefaultLogger.RecordWarning(1000, "Undefined Request", this.SerialNumber, new Dictionary<String, Object>()
                            {
                              { "Cmd", cmdID.ToString("X4") }
                           });
               }
            }
            else if (Enum.IsDefined(typeof(DeviceConstants.Commands), cmdID))
            {
               var cmd = (DeviceConstants.Commands)cmdID;

               if (this._actionCommands.ContainsKey(cmd))
                  return this._actionCommands[cmd].Invoke(cmd, destination, data);
               else
               {
                  EventLogManager.DefaultLogger.RecordWarning(this.SerialNumber, "Undefined Command", this.SerialNumber, new Dictionary<String, Object>()
                            {
                              { "Cmd", cmdID.ToString("X4") }
                           });
               }
            }
            else
            {
               EventLogManager.DefaultLogger.RecordWarning(1000, "Undefined Input", this.SerialNumber, new Dictionary<String, Object>()
                     {
                        { "Cmd", cmdID.ToString("X4") }
                     });
            }
         }
         catch (Exception ex)
         {
            EventLogManager.DefaultLogger.RecordError("$9999", "Comms Processing Error", ex);
         }

         return false;
      }

      /// <summary>
      /// Sends a six-byte header-only reply with the two parameter bytes inline, and refuses
      /// anything other than exactly two bytes. The destination is 0x01 with the 0x80 flag clear,
      /// marking that no packet follows. The source is the address the reply comes from.
      /// </summary>
      protected Boolean WriteHeaderMessage(UInt16 command, Byte source, Byte[] data)
      {
         #region Code

         if (data == null || data.Length != 2)
            return false;

         var response = new HeaderMessage1()
         {
            command = command,
            param1 = data[0],
            param2 = data[1],
            destination = 0x01,
            source = source
         };

         this.SendToClient(Utilities.SerializeMessage<HeaderMessage1>(response));

         return true;

         #endregion
      }

      /// <summary>
      /// Sends a six-byte header carrying the data length, with destination 0x81 whose 0x80 flag
      /// marks that data follows. For example, four data bytes give parameters 4 and a ten-byte
      /// frame. Null or empty data is refused.
      /// </summary>
      protected Boolean WriteByteArrayMessage(UInt16 command, Byte source, Byte[] data)
      {
         #region Code

         if (data == null || data.Length == 0)
            return false;

         var response = new HeaderMessage2()
         {
            command = command,
            parameters = (Int16)data.Length,
            destination = 0x81,
            source = source
         };

         var bytes = Utilities.JoinWith(Utilities.SerializeMessage<HeaderMessage2>(response), data);

         this.SendToClient(bytes);

         return true;

         #endregion
      }

      /// <summary>
      /// Same as the other overload but with the channel added to the header, giving an eight-byte
      /// header before the data.
      /// </summary>
      protected Boolean WriteByteArrayMessage(UInt16 command, Byte source, UInt16 channel, Byte[] data)
      {
         #region Code

         if (data == null || data.Length == 0)
            return false;

         var response = new HeaderMessage3()
         {
            command = command,
            parameters = (Int16)data.Length,
            destination = 0x81,
            source = source,
            channel = channel
         };

         var bytes = Utilities.JoinWith(Utilities.SerializeMessage<HeaderMessage3>(response), data);

         this.SendToClient(bytes);

         return true;

         #endregion
      }

      /// <summary>
      /// Serializes data and stores it under the getter ID and address. With newData false, the
      /// store is written only when the existing entry has the same byte size, so an update cannot
      /// change a parameter's length. With newData true, a value of any size is stored.
      /// </summary>
      public Boolean UpdateData<T>(DeviceConstants.Getters command, Byte destination, T data, Boolean newData = false) where T : struct
      {
         #region Code

         var bytes = Utilities.SerializeMessage<T>(data);

         if (bytes != null && bytes.Length != 0)
         {
            if (newData)
            {
               return this.ParameterStore.StoreParameter(command, destination, bytes);
            }
            else
            {
               if (this.ParameterStore.Size(command, destination) == bytes.Length)
               {
                  return this.ParameterStore.StoreParameter(command, destination, bytes);
               }
            }
         }

         return false;

         #endregion
      }

      /// <summary>
      /// Byte-array form of UpdateData&lt;T&gt;, following the same size rule.
      /// </summary>
      public Boolean UpdateData(DeviceConstants.Getters command, Byte destination, Byte[] bytes, Boolean newData = false)
      {
         #region Code

         if (bytes != null && bytes.Length != 0)
         {
            if (newData)
            {
               return this.ParameterStore.StoreParameter(command, destination, bytes);
            }
            else
            {
               if (this.ParameterStore.Size(command, destination) == bytes.Length)
               {
                  return this.ParameterStore.StoreParameter(command, destination, bytes);
               }
            }
         }

         return false;

         #endregion
      }

      /// <summary>
      /// Returns null unless an entry exists and its byte size equals Marshal.SizeOf(T), so a value
      /// is only deserialized into a struct of matching size.
      /// </summary>
      public T? RetrieveData<T>(DeviceConstants.Getters command, Byte destination) where T : struct
      {
         #region Code

         if (this.ParameterStore.Exists(command, destination))
         {
            Type type = typeof(T);
            var size = Marshal.SizeOf(type);

            if (this.ParameterStore.Size(command, destination) == Marshal.SizeOf(type))
            {
               var bytes = this.ParameterStore.RetrieveParameter(command, destination);

               return Utilities.DeserializeMsg<T>(bytes);
            }
         }

         return null;
         #endregion
      }

      /// <summary>
      /// Replies with the stored value prefixed by the two bytes 1 and 0, always as a data packet;
      /// for example, a four-byte value goes out as a six-byte packet. Returns false when nothing
      /// is stored.
      /// </summary>
      public bool SendResponse(DeviceConstants.Getters command, byte destination, short channel)
      {
         var bytes = RetrieveParameter(command, destination);

         if (bytes != null)
         {
            var payload = new byte[] { 1, 0 };
            payload = Utilities.JoinWith(payload, bytes);
            return this.WriteByteArrayMessage((UInt16)command, destination, payload);
         }

         return false;
      }

      /// <summary>
      /// Behaves exactly as if the client had sent the matching request.
      /// </summary>
      public bool SendResponse(DeviceConstants.Getters command, byte destination)
      {
         return this.ProcessRequest(command, destination);
      }

      /// <summary>
      /// Two parameter bytes go inline in a header-only reply, and more than two go as a data
      /// packet. Zero or one byte sends nothing and returns false.
      /// </summary>
      public virtual bool SendRawResponse(DeviceConstants.Responses command, byte destination, byte[] pars)
      {
         if (pars.Length > 2)
         {
            return this.WriteByteArrayMessage((UInt16)command, destination, pars);
         }
         else if (pars.Length == 2)
         {
            return this.WriteHeaderMessage((UInt16)command, destination, pars);
         }
         else
            return false;
      }

      /// <summary>
      /// The channel and a zero byte form the first two parameter bytes. Without pars they are sent
      /// inline; otherwise pars is appended and the result is sent as a packet. For example,
      /// channel 2 with four bytes of pars gives a six-byte packet starting 2, 0.
      /// </summary>
      public virtual bool SendChannelResponse(DeviceConstants.Responses command, byte destination, byte channel, byte[] pars)
      {
         Byte[] bytes = new byte[] { channel, 0 };

         if (pars == null)
         {
            return this.WriteHeaderMessage((UInt16)command, destination, bytes);
         }
         else
         {
            bytes = Utilities.JoinWith(bytes, pars);
            return this.WriteByteArrayMessage((UInt16)command, destination, bytes);
         }
      }

      /// <summary>
      /// Splits a frame into command, destination and parameter bytes. The destination's top bit is
      /// stripped from the returned address, and it also selects the layout. Below 0x80, the two
      /// header parameter bytes are returned. Otherwise the header's length field selects that many
      /// bytes after the six-byte header; for example, destination 0xA1 with length 4 returns bytes
      /// 6 to 9 for address 0x21.
      /// </summary>
      private Byte[] DecodeString(Byte[] bytes, out UInt16 command, out Byte destination)
      {
         #region Code

         if (bytes.Length < 6)
         {
            destination = 0;
            command = 0;
            return null;
         }

         var header1 = Utilities.DeserializeMsg<HeaderMessage1>(bytes);

         command = header1.command;
         destination = (Byte)(header1.destination & 0x7F);

         Byte[] paramBytes;

         if (header1.destination < 0x80)
         {
            paramBytes = new Byte[2];
            paramBytes[0] = header1.param1;
            paramBytes[1] = header1.param2;
         }
         else
         {
            var header2 = Utilities.DeserializeMsg<HeaderMessage2>(bytes);
            // If the frame is shorter than six bytes plus the declared length, Array.Copy throws.
            // This code runs outside ProcessCommand's try block, so the exception leaves
            // ProcessReceivedMessage.
            paramBytes = new Byte[header2.parameters];
            Array.Copy(bytes, 6, paramBytes, 0, header2.parameters);
         }

         return paramBytes;

         #endregion
      }

      /// <summary>
      /// Used for requests registered without a getter: logs the request and returns false without
      /// sending a reply.
      /// </summary>
      protected virtual Boolean IgnoreRequest(DeviceConstants.Requests request)
      {
         #region Code

         EventLogManager.DefaultLogger.RecordInfo(DeviceID.ToString(), request.ToString() + ": Request not implemented");
         return false;

         #endregion
      }

      /// <summary>
      /// Chooses the reply form by the stored length. Nothing stored, or an empty value, returns
      /// false without sending. A one-byte value is sent inline as 1 followed by the value, so 0x05
      /// becomes 1, 5. Two bytes go inline unchanged, and longer values go as a data packet.
      /// Returns true once a reply is attempted, whatever the write returns.
      /// </summary>
      protected virtual Boolean ProcessRequest(DeviceConstants.Getters command, Byte destination)
      {
         #region Code

         var bytes = RetrieveParameter(command, destination);

         if (bytes != null)
         {
            switch (bytes.Length)
            {
               case 0: return false;
               case 1: bytes = new Byte[] { 1, bytes[0] }; this.WriteHeaderMessage((UInt16)command, destination, bytes); break;
               case 2: this.WriteHeaderMessage((UInt16)command, destination, bytes); break;
               default: this.WriteByteArrayMessage((UInt16)command, destination, bytes); break;
            }

            return true;
         }

         return false;

         #endregion
      }

      /// <summary>
      /// Callers treat a null result as nothing stored and send no reply.
      /// </summary>
      protected Byte[] RetrieveParameter(DeviceConstants.Getters command, Byte bay)
      {
         return this.ParameterStore.RetrieveParameter(command, bay);
      }
      #endregion


   }
}
