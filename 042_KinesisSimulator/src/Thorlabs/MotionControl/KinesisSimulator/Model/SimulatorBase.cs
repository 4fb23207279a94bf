/*
 * Abstract base for a device simulator. It holds the device's id, type, address and bay, plus the
 * GenericDeviceBase whose parameter store answers data requests. PopulateHeader seeds that store
 * with hardware information for a bay. The handler methods here cover protocol commands common to
 * all device types; each logs the command and returns whether it was handled. StartUpdateMessages
 * starts a 250 ms timer that calls the subclass's OnUpdateTimer until StopUpdateMessages or
 * disposal stops it. RequestUpdate asks the subclass for a status update outside that timer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public abstract class SimulatorBase : IDisposable
    {
        public abstract void InitializeSimulator();
        public abstract void UnitializeSimulation();

        /// <summary>
        /// Host information from the last successful StoreVersion call; all fields are zero until
        /// then.
        /// </summary>
        private TLI_HostInfo _hostInfo = new TLI_HostInfo() { hostID = 0, softwareVersion = 0, protocolVersion = 0 };
        /// <summary>
        /// Host software version decoded from _hostInfo; it stays 0.0.0 until StoreVersion
        /// succeeds.
        /// </summary>
        private Version _version = new Version(0, 0, 0);

        /// <summary>
        /// Set while a timer callback is running, so a tick that arrives during a slow
        /// OnUpdateTimer is skipped.
        /// </summary>
        private bool _inUpdateTimer;
        /// <summary>
        /// Null whenever update messages are stopped; only StartUpdateTimer creates it.
        /// </summary>
        private System.Threading.Timer _updateTimer;

        //Helper to Construct Property for device interrogation
        protected SimulatorBase(Int64 deviceID, Int32 deviceType, byte deviceAddress, GenericDeviceBase genericDevice)
        {
            DeviceAddress = deviceAddress;
            DeviceID = deviceID;
            // The string form is kept alongside the numeric id.
            DeviceIDStr = deviceID.ToString();
            DeviceType = deviceType;
            GenericDevice = genericDevice;
        }

        public long DeviceID { get; private set; }

        public string DeviceIDStr { get; private set; }

        public int DeviceType { get; private set; }

        public byte DeviceAddress { get; private set; }

        protected GenericDeviceBase GenericDevice { get; private set; }

        public byte Bay { get; protected set; }

        #region IDisposable Members

        protected bool Disposed { get; private set; }

        protected virtual void Dispose(bool disposing)
        {
            // The body runs once; later calls do nothing.
            if (!Disposed)
            {
                if (_updateTimer != null)
                {
                    _updateTimer.Dispose();
                }

                Disposed = true;

                if (disposing)
                {
                    // Only the Dispose() path passes true; the finalizer passes false, so it does
                    // not suppress finalization.
                    GC.SuppressFinalize(this);
                }
            }
        }

        public void Dispose()
        {
            // Guards repeat calls before reaching Dispose(bool), which checks again.
            if (!Disposed)
            {
                Dispose(true);
            }
        }

        ~SimulatorBase()
        {
            Dispose(false);
        }

        #endregion
        
        // Common to all device types

        // Helper to record the correct items in the header
        public virtual void PopulateHeader(byte bay, uint serialNumber, string modelNumber, UInt16 modelType, 
            DeviceVersion firmwareVersion, string notes, UInt16 hardwareVersion, UInt16 modState, 
            UInt16 identNumber, UInt16 numberOfChannels)
        {
            // The bay stored here is the value later read through the Bay property.
            Bay = bay;
            // Strings are converted with Utilities.ToBytes to fixed field sizes: 8 bytes for the
            // model number, 48 for the notes and 10 for the device-dependent data. In this
            // overload the device-dependent data is an empty string.
            var hwInfo = new TLI_HardwareInformation
            {
                _serialNumber = serialNumber,
                _modelNumber = Utilities.ToBytes(modelNumber, 8),
                _type = modelType,
                _notes = Utilities.ToBytes(notes, 48),
                _firmwareVersion = firmwareVersion.ToUInt32(),
                _hardwareVersion = hardwareVersion,
                _deviceDependantData = Utilities.ToBytes("", 10),
                _identNumber = identNumber,
                _modificationStateVersion = modState,
                _numberOfChannels = numberOfChannels,
            };
            // Three entries are seeded for the bay: the hardware information, MOT_MOVE_HOMED set
            // to 0x00FF, and a RESERVED_22 block of ten zero ints.
            GenericDevice.UpdateData(DeviceConstants.Getters.TLI_HW_INFO, bay, hwInfo, true); // Hardware Info
            GenericDevice.UpdateData(DeviceConstants.Getters.MOT_MOVE_HOMED, bay, (Int16) 0x00FF, true); // HOM ?
            // Loads off the end of Rack struct
            var devInfo = new TLI_DEVPARAMS
            {
                Data = new int[10]
            };
            GenericDevice.UpdateData(DeviceConstants.Getters.RESERVED_22, bay, devInfo, true); // Reserved (??)
        }

        //
        // Populates the header information into the parameter store. 
        // Uses the first 10 bytes of the device dependant data to store the
        // device specific data required to describe the hardware capabilities
        //
        public void PopulateHeader(byte bay, uint serialNumber, string modelNumber, UInt16 modelType,
            DeviceVersion firmwareVersion, string notes, UInt16 hardwareVersion, UInt16 modState,
            UInt16 identNumber, UInt16 numberOfChannels, string deviceDepenantData)
        {
            // Matches the virtual overload, except that the caller supplies the device-dependent
            // data and this overload is not virtual.
            Bay = bay;
            var hwInfo = new TLI_HardwareInformation
            {
                _serialNumber = serialNumber,
                _modelNumber = Utilities.ToBytes(modelNumber, 8),
                _type = modelType,
                _notes = Utilities.ToBytes(notes, 48),
                _firmwareVersion = firmwareVersion.ToUInt32(),
                _hardwareVersion = hardwareVersion,
                _deviceDependantData = Utilities.ToBytes(deviceDepenantData, 10),
                _identNumber = identNumber,
                _modificationStateVersion = modState,
                _numberOfChannels = numberOfChannels,
            };
            GenericDevice.UpdateData(DeviceConstants.Getters.TLI_HW_INFO, bay, hwInfo, true); // Hardware Info
            GenericDevice.UpdateData(DeviceConstants.Getters.MOT_MOVE_HOMED, bay, (Int16)0x00FF, true); // HOM ?
            // Loads off the end of Rack struct
            var devInfo = new TLI_DEVPARAMS
            {
                Data = new int[10]
            };
            GenericDevice.UpdateData(DeviceConstants.Getters.RESERVED_22, bay, devInfo, true); // Reserved (??)
        }

        /// <summary>
        /// Calls the subclass's UpdateStatus with initialUpdate false and discards the getter it
        /// returns.
        /// </summary>
        public virtual void RequestUpdate()
        {
            // We need to send back the data but only when it has changed
            UpdateStatus(false);
        }

        protected abstract DeviceConstants.Getters UpdateStatus(bool initialUpdate);

        /// <summary>
        /// Builds the data dictionary attached to log entries, holding the command under the key
        /// "Cmd".
        /// </summary>
        protected Dictionary<string, Object> Cmd(DeviceConstants.Commands cmd)
        {
            var data = new Dictionary<string, Object>();
            data.Add("Cmd", cmd);
            return data;
        }

        public bool CommandNotImplemented(DeviceConstants.Commands cmd)
        {
            // Logs a warning and returns false, so the command counts as unhandled.
            EventLogManager.DefaultLogger.RecordWarning(GenericDevice.SerialNumber, "Command Error", "Not Implemented", Cmd(cmd));
            return false;
        }

        public virtual bool Identify(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordInfo(GenericDevice.SerialNumber, "Identify received", Cmd(cmd));
            return true;
        }

        public virtual bool SendRackBayUsed(DeviceConstants.Commands cmd, byte destination, byte[] bytes)
        {
            // Uses three bays by default, unless the device is a GenericDeviceType1, which
            // supplies its own count.
            int bays = 3;
            var device = GenericDevice as GenericDeviceType1;
            if (device != null)
            {
                bays = device.Bays;
            }

            // Handles only a two-byte TLI_REQ_RACK_BAYUSED request for a bay index from 0 to 2.
            // Anything else returns false and sends no reply.
            if ((cmd == DeviceConstants.Commands.TLI_REQ_RACK_BAYUSED) && (bytes.Length == 2) && (bytes[0] <= 2))
            {
                // The request buffer itself is reused as the reply. Byte 1 becomes 0x01 when the
                // bay index is below the bay count and 0x02 otherwise. Example: with two bays, a
                // request for bay 2 is answered with 0x02.
                if (bytes[0] < bays)
                {
                    bytes[1] = 0x01;
                }
                else
                {
                    bytes[1] = 0x02;
                }
                // Send back bytes to requestor
                return GenericDevice.SendRawResponse(DeviceConstants.Responses.TLI_GET_RACK_BAYUSED, destination, bytes);
            }
            return false;
        }

        public virtual bool StartUpdateMessages(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.EventBuilderAppend(new EventLoggerEntry(GenericDevice.SerialNumber, "StartUpdateMessages received",
                EventCatagory.InboundCommand, null, Cmd(cmd), DateTime.Now));
            // A repeated start request keeps the existing timer.
            StartUpdateTimer();
            return true;
        }

        public bool StoreVersion(DeviceConstants.Commands cmd, byte destination, byte[] bytes)
        {
            try
            {
                // softwareVersion is decoded with the same byte layout as DeviceVersion: bits
                // 16–23 give major, bits 8–15 minor and bits 0–7 build. Example: 0x010203 becomes
                // 1.2.3.
                _hostInfo = Utilities.DeserializeMsg<TLI_HostInfo>(bytes);
                _version = new Version(
                    (int) (_hostInfo.softwareVersion >> 16) & 0xFF,
                    (int) (_hostInfo.softwareVersion >> 8) & 0xFF,
                    (int) (_hostInfo.softwareVersion) & 0xFF
                );
            }
            catch (Exception ex)
            {
                // A payload that fails to deserialize is logged, and the previous host info and
                // version stay in place.
                EventLogManager.DefaultLogger.RecordError(GenericDevice.SerialNumber, "StoreVersion Error", ex);
            }
            return false;
        }

        public Version GetVersion()
        {
            return _version;
        }
        
        public virtual bool EnableChannel(DeviceConstants.Commands cmd, byte destination, byte[] bytes)
        {
            EventLogManager.DefaultLogger.RecordInfo(GenericDevice.SerialNumber, "EnableChannel received", Cmd(cmd));
            // Needs a two-byte payload. Byte 1 is stored as the enable state for the destination;
            // byte 0 is not read.
            if (bytes.Length == 2)
            {
                GenericDevice.UpdateData(DeviceConstants.Getters.MOD_CHAN_ENABLE_STATE, destination, bytes[1]);
                return true;
            }
            return false;
        }

        public virtual bool StopUpdateMessages(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.EventBuilderAppend(new EventLoggerEntry(GenericDevice.SerialNumber, "StopUpdateMessages received",
                EventCatagory.InboundCommand, null, Cmd(cmd), DateTime.Now));

            StopUpdateTimer();
            return true;
        }

        private void StartUpdateTimer()
        {
            if (_updateTimer != null)
                return;
            
            // The first tick comes after 250 ms and then every 250 ms on a thread-pool thread.
            // This instance is passed as the timer state.
            _updateTimer = new Timer(UpdateTimerCallback, this, 250, 250);
        }

        private void StopUpdateTimer()
        {
            if (_updateTimer == null)
                return;

            // The timer is disposed and set to null so that a later StartUpdateMessages can create
            // a fresh one.
            _updateTimer.Dispose();
            _updateTimer = null;
        }

        private void UpdateTimerCallback(object deviceID)
        {
            if (_inUpdateTimer)
                return;
            
            _inUpdateTimer = true;
            try
            {
                OnUpdateTimer();
            }
            catch (Exception ex)
            {
                // The timer state is always this instance, so the error is logged. Exceptions from
                // OnUpdateTimer never leave the timer thread.
                if (deviceID is SimulatorBase)
                {
                    EventLogManager.DefaultLogger.RecordError(GenericDevice.SerialNumber, "UpdateTimer Error", ex);
                }
            }
            finally
            {
                // The flag is cleared even when OnUpdateTimer throws, so later ticks still run.
                _inUpdateTimer = false;
            }
        }

        protected abstract void OnUpdateTimer();
    }
}
