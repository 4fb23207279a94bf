/*
 * Simulates an integrated two-axis XY stage (device type 101) on the DC servo base, with a core
 * simulator and motor simulations for X at address 33 and Y at address 34. It also answers MMI and
 * power parameter messages and keeps a per-port trigger I/O table. The constructor seeds that
 * table, the trigger-config request handler serialises one port of it and the trigger-config
 * setter rewrites it. Each handler dispatches on message id and returns false for ids it does not
 * own.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.BenchtopDCServo
{
    public class BenchtopDCServoM30XY : BenchtopDCServoBase
    {
        #region Constructor

        /// <summary>
        /// Ports 1 and 2 start with polarity 1 and I/O channels 1 and 2 in mode 0, so requests for
        /// either port are answered before any set.
        /// </summary>
        public BenchtopDCServoM30XY(ConstructionDefinition definition, LookupID simulationTypeID, long deviceID, string serialNumber, int hardwareVersion) : 
            base(definition, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 2, 1, hardwareVersion)
        {
            _ioPortConfig = new Dictionary<ushort, IoPortConfig>();
            if (_ioPortConfig != null)
            {
                _ioPortConfig[(ushort)1] = new IoPortConfig
                {
                    IOPortPolarity = 1,
                    IOChannelModes = new Dictionary<ushort, ushort>
                                {
                                    { (ushort)1, (ushort)0 },
                                    { (ushort)2, (ushort)0 }
                                }
                };
                _ioPortConfig[(ushort)2] = new IoPortConfig
                {
                    IOPortPolarity = 1,
                    IOChannelModes = new Dictionary<ushort, ushort>
                                {
                                    { (ushort)1, (ushort)0 },
                                    { (ushort)2, (ushort)0 }
                                }
                };
            
            }
        }
        #endregion

        #region Device Properties
        public override int DeviceType => DeviceTypeID;

        public static int DeviceTypeID => 101;

        public static string DeviceTypeName => "M30XY Integrated XY Stage";
        #endregion // Device Properties

        #region GenericDeviceBase overrides

        /// <summary>
        /// All derived classes will audit the command lists to support the available commands
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            // The base handlers come first; the trigger I/O pair and the MMI and power
            // getter/setter/request triples are added after them.
            base.InitializeCommandHandlers();

            AddRequest(DeviceConstants.Requests.MGMSG_MOT_REQ_TRIGIOCONFIG, OnHandleRequest);
            AddSetter(DeviceConstants.Setters.MGMSG_MOT_SET_TRIGIOCONFIG, OnHandleSet);
        
            AddGetterSetterWithChannel(DeviceConstants.Getters.MGMSG_MOT_GET_MMIPARAMS, DeviceConstants.Setters.MGMSG_MOT_SET_MMIPARAMS, DeviceConstants.Requests.MGMSG_MOT_REQ_MMIPARAMS);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MGMSG_MOT_GET_POWERPARAMS, DeviceConstants.Setters.MGMSG_MOT_SET_POWERPARAMS, DeviceConstants.Requests.MGMSG_MOT_REQ_POWERPARAMS);
        }
        #endregion

        #region GenericDeviceBase overrides

        /// <summary>
        /// The class will instanitate it's simulators.
        /// Derived classes must Override this method to imlement the correct set of devices
        /// </summary>
        protected override bool InitializeSimulators()
        {
            // Each simulator is registered only when its InitializeSimulation succeeds, which is
            // what the final count checks.
            CoreDeviceSimulator coreSimulator = new CoreDeviceSimulator(DeviceID, DeviceType, 80, this);
            coreSimulator.PopulateHeader((byte)17, (uint)DeviceID, "M30XY", (ushort)32,
                                new DeviceVersion((byte)HardwareVersion, 0, 6), DeviceTypeName, (ushort)HardwareVersion,
                                (ushort)0, (ushort)0, (ushort)2);
            if (coreSimulator.InitializeSimulation(DeviceID))
                AddSimulation(80, coreSimulator);


            MotorSimulator simulators = new M30XYDCMotorSimulation(DeviceID, DeviceType, (byte)33, this);
            simulators.PopulateHeader((byte)33, (uint)DeviceID, "SCC001", 
                                        (ushort)16, new DeviceVersion((byte)HardwareVersion, 0, 1),
                                        "X Channel", (ushort)HardwareVersion,
                                        (ushort)0, (ushort)0, (ushort)1);
            // The X motor takes its actuator name from Channels[0].
            if (simulators.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[0].ActuatorName, MotorSimulator.MotorVersion.DCMotor))
                AddSimulation(33, simulators);


            // The same variable is reused for the Y motor at address 34, configured from
            // Channels[1], so the definition needs two channels.
            simulators = new M30XYDCMotorSimulation(DeviceID, DeviceType, (byte)34, this);
            simulators.PopulateHeader((byte)34,  (uint)DeviceID, "SCC001", 
                                        (ushort)16, new DeviceVersion((byte)HardwareVersion, 0, 1),
                                        "Y Channel", (ushort)HardwareVersion,
                                        (ushort)0, (ushort)0, (ushort)1);
            if (simulators.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[1].ActuatorName, MotorSimulator.MotorVersion.DCMotor))
                AddSimulation(34, simulators);
            
            // Success means the core plus both axis motors registered, three simulators in total.
            return (SimulatorCount == 3);
        }

        #endregion

        #region Get / Set handlers

        /// <summary>
        /// Handles only the trigger-config request and returns false for other ids.
        /// </summary>
        private bool OnHandleRequest(ushort messageId, byte destinationAddress, byte[] data)
        {
            switch (messageId)
            {
                case (ushort)DeviceConstants.Requests.MGMSG_MOT_REQ_TRIGIOCONFIG:
                    return OnHandleMotTrigIoConfigRequest(destinationAddress, data);
                default:
                    break;
            }
            return false;
        }

        private bool OnHandleMotTrigIoConfigRequest(byte destinationAddress, byte[] data)
        {
            // The port id is read from the first two bytes, low byte first, the same order the
            // reply is written in; data needs at least two bytes.
            ushort channelId = Helpers.MakeShort(data[1], data[0]);
            IoPortConfig ioPortConfig;

            // If the port is not in the table, no reply is sent but true is still returned.
            if (_ioPortConfig.TryGetValue(channelId, out ioPortConfig))
            {
                int ii = 0;
                // A 12-byte head plus 4 bytes per mode entry; with the seeded two entries that is
                // 12 + 8 = 20 bytes.
                byte[] response = new byte[12 + ioPortConfig.IOChannelModes.Count * 4];
                response[ii++] = Helpers.GetLSB(channelId);
                response[ii++] = Helpers.GetMSB(channelId);
                response[ii++] = Helpers.GetLSB(ioPortConfig.IOPortPolarity);
                response[ii++] = Helpers.GetMSB(ioPortConfig.IOPortPolarity);
                // Bytes 4 to 11 are filled with zeros.
                response[ii++] = 0;
                response[ii++] = 0;
                response[ii++] = 0;
                response[ii++] = 0;
                response[ii++] = 0;
                response[ii++] = 0;
                response[ii++] = 0;
                response[ii++] = 0;
                // Each entry is written as a channel id followed by its mode, low byte first.
                foreach (KeyValuePair<ushort, ushort> ioChannelMode in ioPortConfig.IOChannelModes)
                {
                    response[ii++] = Helpers.GetLSB(ioChannelMode.Key);
                    response[ii++] = Helpers.GetMSB(ioChannelMode.Key);
                    response[ii++] = Helpers.GetLSB(ioChannelMode.Value);
                    response[ii++] = Helpers.GetMSB(ioChannelMode.Value);
                }
                // Sent as message 1330 to the address supplied with the request.
                WriteByteArrayMessage((ushort)1330, destinationAddress, response);
            }
            return true;
        }

        /// <summary>
        /// Handles only the trigger-config setter and returns false for other ids.
        /// </summary>
        private bool OnHandleSet(ushort messageId, byte destinationAddress, byte[] data)
        {
            switch (messageId)
            {
                case (ushort)DeviceConstants.Setters.MGMSG_MOT_SET_TRIGIOCONFIG:
                    return OnHandleMotTrigIoConfigSet(destinationAddress, data);
                default:
                    break;
            }
            return false;
        }

        private bool OnHandleMotTrigIoConfigSet(byte destinationAddress, byte[] data)
        {
            int ii = 0;
            // The payload is the port id at bytes 0-1, the polarity at bytes 2-3, then
            // channel-id/mode pairs of 4 bytes each, without the 8-byte zero block used in the
            // reply.
            ushort channelId = Helpers.MakeShort(data[ii + 1], data[ii]);
            ii += 2;

            // extract the parameter
            IoPortConfig ioPortConfig;
            // An unknown port changes nothing and still returns true; a known port needs at least
            // four data bytes.
            if (_ioPortConfig.TryGetValue(channelId, out ioPortConfig))
            {
                ioPortConfig.IOPortPolarity = Helpers.MakeShort(data[ii + 1], data[ii]);
                ii += 2;
                // Only complete pairs are read: a 12-byte payload gives two pairs, at bytes 4-7
                // and 8-11, while 13 bytes leave one trailing byte unread.
                while (ii + 4 <= data.Length)
                {
                    ushort ioChannelID = Helpers.MakeShort(data[ii + 1], data[ii]);
                    ii += 2;
                    ushort ioChannelMode = Helpers.MakeShort(data[ii + 1], data[ii]);
                    ii += 2;
                    // Known channel ids are updated and unknown ones are added, which enlarges the
                    // next reply.
                    ioPortConfig.IOChannelModes[ioChannelID] = ioChannelMode;
                }
                // Writing the struct copy back keeps the polarity change; the mode dictionary is
                // shared by reference and was already updated.
                _ioPortConfig[channelId] = ioPortConfig;
            }
            return true;
        }

        #endregion

        #region Supporting Types
        /// <summary>
        /// A struct, so each lookup yields a copy whose scalar fields must be stored back.
        /// </summary>
        private struct IoPortConfig
        {
            public ushort IOPortPolarity;
            public Dictionary<ushort, ushort> IOChannelModes;
        }
        #endregion

        #region Private Stuff

        /// <summary>
        /// Trigger I/O state per port id, created in the constructor and modified only by the
        /// setter handler.
        /// </summary>
        private Dictionary<ushort, IoPortConfig> _ioPortConfig = null;
        
        #endregion


    }
}
