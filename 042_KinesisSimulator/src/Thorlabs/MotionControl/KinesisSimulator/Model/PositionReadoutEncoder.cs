/*
 * Simulates a one-channel position readout encoder that is reached over a pipe-server transport
 * and has one simulator at address 0x50. InitializeCommandHandlers adds status/zero, resolution
 * and display-parameter messages, and each one sends its sets to DoOnSet, which picks a simulator
 * action by getter. InitializeSimulators builds the simulator, fills its header using
 * _deviceBadgeName as the model text and registers it. GetSimulator later fetches it from the same
 * address.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.SimulationServer;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;
using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class PositionReadoutEncoder : GenericDeviceType1
    {
        /// <summary>
        /// Badge text written into the simulator header as its model name.
        /// </summary>
        public readonly string _deviceBadgeName = "ENC";

        public PositionReadoutEncoder(GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber)
            : base(ModelTypes.OTHER, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, 1, 2, null, new TransportInfo(CommsModeType.PipeServer))
        {
        }

        public static int DeviceTypeID => 0x6F;

        public static string DeviceTypeName => "ENC Position Readout Encoder";

        public override int DeviceType => DeviceTypeID;

        /// <summary>
        /// Gives null-checked access to the single simulator at 0x50; DoOnSet relies on the null
        /// result when none is registered.
        /// </summary>
        public PositionReadoutEncoderSimulator GetSimulator()
        {
            return GetSimulation<PositionReadoutEncoderSimulator>(0x50);
        }

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();

            // The zero command is paired with the status-update getter, so a zero set reaches
            // DoOnSet as ENC_GET_STATUSUPDATE and runs SimulateZero.
            AddGetterSetter(Getters.ENC_GET_STATUSUPDATE, Setters.ENC_SET_ZERO, Requests.ENC_REQ_STATUSUPDATE, DoOnSet);
            AddGetterSetter(Getters.ENC_GET_RESOLUTION, Setters.ENC_SET_RESOLUTION, Requests.ENC_REQ_RESOLUTION, DoOnSet);
            AddGetterSetter(Getters.ENC_GET_DISPLAY_PARAMS, Setters.ENC_SET_DISPLAY_PARAMS, Requests.ENC_SET_DISPLAY_PARAMS, DoOnSet);
        }

        protected override bool InitializeSimulators()
        {
            var encoder = new PositionReadoutEncoderSimulator(DeviceID, DeviceType, 0x50, this);
            encoder.PopulateHeader(
                0x50,
                (uint)DeviceID,
                _deviceBadgeName,
                21,
                new DeviceVersion((byte)HardwareVersion, 0,1),
                DeviceTypeName,
                (ushort)HardwareVersion,
                0x00,
                0,
                1);

            if (encoder.InitializeSimulation(DeviceID, DeviceTypeName))
                AddSimulation(0x50, encoder);
            // Returns true only when InitializeSimulation succeeded and added exactly one
            // simulator.
            return SimulatorCount == 1;
        }

        /// <summary>
        /// Ignores destination and always acts on the 0x50 simulator. Returns false when no
        /// simulator exists or the getter matches no case, for example a resolution set.
        /// </summary>
        public bool DoOnSet(byte destination, Getters getters)
        {
            var encoderSimulator = GetSimulator();
            if (encoderSimulator != null)
            {
                switch (getters)
                {
                    case Getters.ENC_GET_STATUSUPDATE:
                        return encoderSimulator.SimulateZero();
                    case Getters.ENC_CALIBRATED:
                        return encoderSimulator.SimulateCalibration();
                    case Getters.ENC_GET_DISPLAY_PARAMS:
                        return encoderSimulator.SimulateDisplayMode();
                }
            }
            return false;
        }
    }
}
