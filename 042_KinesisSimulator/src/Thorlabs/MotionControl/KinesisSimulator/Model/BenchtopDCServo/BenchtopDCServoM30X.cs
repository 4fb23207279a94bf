/*
 * Simulates an integrated single X-axis stage (device type 105) on the DC servo base, with a core
 * simulator and one motor simulation at address 33. Beyond the base commands, it answers MMI and
 * power parameter messages and keeps its own trigger I/O table per port. The constructor seeds
 * that table, the trigger-config request handler reads it back and the trigger-config setter
 * updates it. InitializeCommandHandlers wires both handlers, and each one dispatches on message id
 * and returns false for ids it does not own.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.BenchtopDCServo
{
    public class BenchtopDCServoM30X : BenchtopDCServoBase
    {
        #region Constructor

        /// <summary>
        /// Seeds ports 1 and 2, each with polarity 1 and I/O channels 1 and 2 in mode 0, so a
        /// request for either port gets a full reply before any set arrives.
        /// </summary>
        public BenchtopDCServoM30X(ConstructionDefinition definition, LookupID simulationTypeID, long deviceID, string serialNumber, int hardwareVersion) : 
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

        public static int DeviceTypeID => 105;

        public static string DeviceTypeName => "M30X Integrated X Stage";
        #endregion // Device Properties

        #region GenericDeviceBase overrides

        /// <summary>
        /// All derived classes will audit the command lists to support the available commands
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            // Base handlers are registered first; the trigger I/O request and setter and the MMI
            // and power parameter triples are then added on top.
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
            // The core header uses byte 17 and the motor uses 33; each simulator is added only
            // when its InitializeSimulation returns true, which the count check depends on.
            CoreDeviceSimulator coreSimulator = new CoreDeviceSimulator(DeviceID, DeviceType, 80, this);
            coreSimulator.PopulateHeader((byte)17, (uint)DeviceID, "M30X", (ushort)32,
                                new DeviceVersion((byte)HardwareVersion, 0, 6), DeviceTypeName, (ushort)HardwareVersion,
                                (ushort)0, (ushort)0, (ushort)1);
            if (coreSimulator.InitializeSimulation(DeviceID))
                AddSimulation(80, coreSimulator);


            MotorSimulator simulators = new M30XYDCMotorSimulation(DeviceID, DeviceType, (byte)33, this);
            simulators.PopulateHeader((byte)33, (uint)DeviceID, "SCC001", 
                                        (ushort)16, new DeviceVersion((byte)HardwareVersion, 0, 1),
                                        "X Channel", (ushort)HardwareVersion,
                                        (ushort)0, (ushort)0, (ushort)1);
            // The actuator name comes from the first channel, so the definition must hold at least
            // one channel.
            if (simulators.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[0].ActuatorName, MotorSimulator.MotorVersion.DCMotor))
                AddSimulation(33, simulators);


            
            // Expects two simulators: the core and the single X motor added here.
            return (SimulatorCount == 2);
        }

        #endregion

        #region Get / Set handlers

        /// <summary>
        /// Routes only the trigger-config request and returns false for any other id.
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
            // The port id comes from the first two bytes, low byte first, which matches the
            // LSB-then-MSB order used to write the reply; data must hold at least two bytes.
            ushort channelId = Helpers.MakeShort(data[1], data[0]);
            IoPortConfig ioPortConfig;

            // For an unknown port nothing is sent, yet the method still returns true.
            if (_ioPortConfig.TryGetValue(channelId, out ioPortConfig))
            {
                int ii = 0;
                // The size is a 12-byte head plus 4 bytes per mode entry, so the two seeded
                // entries give 12 + 2 * 4 = 20 bytes.
                byte[] response = new byte[12 + ioPortConfig.IOChannelModes.Count * 4];
                response[ii++] = Helpers.GetLSB(channelId);
                response[ii++] = Helpers.GetMSB(channelId);
                response[ii++] = Helpers.GetLSB(ioPortConfig.IOPortPolarity);
                response[ii++] = Helpers.GetMSB(ioPortConfig.IOPortPolarity);
                // Bytes 4 to 11 of the reply are always zero.
                response[ii++] = 0;
                response[ii++] = 0;
                response[ii++] = 0;
                response[ii++] = 0;
                response[ii++] = 0;
                response[ii++] = 0;
                response[ii++] = 0;
                response[ii++] = 0;
                // Each entry is written as the channel id and then the mode, both low byte first.
                foreach (KeyValuePair<ushort, ushort> ioChannelMode in ioPortConfig.IOChannelModes)
                {
                    response[ii++] = Helpers.GetLSB(ioChannelMode.Key);
                    response[ii++] = Helpers.GetMSB(ioChannelMode.Key);
                    response[ii++] = Helpers.GetLSB(ioChannelMode.Value);
                    response[ii++] = Helpers.GetMSB(ioChannelMode.Value);
                }
                // The reply goes out as message 1330 to the address given with the request.
                WriteByteArrayMessage((ushort)1330, destinationAddress, response);
            }
            return true;
        }

        /// <summary>
        /// Routes only the trigger-config setter and returns false for any other id.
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
            // The layout is port id in bytes 0-1, polarity in bytes 2-3, then 4-byte pairs of
            // channel id and mode, with no zero block, unlike the reply.
            ushort channelId = Helpers.MakeShort(data[ii + 1], data[ii]);
            ii += 2;

            // extract the parameter
            IoPortConfig ioPortConfig;
            // Unknown ports are ignored and still return true; a known port needs at least four
            // bytes of data.
            if (_ioPortConfig.TryGetValue(channelId, out ioPortConfig))
            {
                ioPortConfig.IOPortPolarity = Helpers.MakeShort(data[ii + 1], data[ii]);
                ii += 2;
                // A pair is read only while all four of its bytes fit: with 10 bytes, one pair at
                // bytes 4-7 is read and the last 2 bytes are dropped.
                while (ii + 4 <= data.Length)
                {
                    ushort ioChannelID = Helpers.MakeShort(data[ii + 1], data[ii]);
                    ii += 2;
                    ushort ioChannelMode = Helpers.MakeShort(data[ii + 1], data[ii]);
                    ii += 2;
                    // Existing channel ids are overwritten and new ids are added, so the entry
                    // count, and with it the next reply size, can grow.
                    ioPortConfig.IOChannelModes[ioChannelID] = ioChannelMode;
                }
                // Storing the copy back is what keeps the new polarity, because IoPortConfig is a
                // struct; the modes dictionary is a shared reference and has already changed in
                // place.
                _ioPortConfig[channelId] = ioPortConfig;
            }
            return true;
        }

        #endregion

        #region Supporting Types
        /// <summary>
        /// A value type, so TryGetValue hands out a copy and any scalar change must be written back
        /// to the table.
        /// </summary>
        private struct IoPortConfig
        {
            public ushort IOPortPolarity;
            public Dictionary<ushort, ushort> IOChannelModes;
        }
        #endregion

        #region Private Stuff

        /// <summary>
        /// Trigger I/O settings keyed by port id, filled in the constructor and changed only by the
        /// trigger-config setter.
        /// </summary>
        private Dictionary<ushort, IoPortConfig> _ioPortConfig = null;
        
        #endregion


    }
}
