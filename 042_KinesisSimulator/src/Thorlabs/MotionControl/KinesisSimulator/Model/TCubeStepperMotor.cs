/*
 * Simulates a single-channel stepper T-cube on top of GenericMotorDevice.
 * InitializeCommandHandlers adds channel-aware stepper status and status-update triples after the
 * base handlers. InitializeSimulators builds two simulators: a CoreDeviceSimulator at the
 * channel-base destination and a StepperMotorSimulator at destination 0x21. Setup succeeds only if
 * both are registered.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class TCubeStepperMotor : GenericMotorDevice
    {
        #region Constructor

        /// <summary>
        /// Passes the STEPPER_MOTOR and TCUBE types and the caller's hardware version to the base.
        /// That version later picks the motor version in InitializeSimulators.
        /// </summary>
        public TCubeStepperMotor(ConstructionDefinition definition, GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber, int hardwareVersion)
            : base(definition, DeviceConstants.MotorTypes.STEPPER_MOTOR, DeviceConstants.ModelTypes.TCUBE, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, 1, hardwareVersion)
        { }

        #endregion


        #region Properties

        public static int DeviceTypeID { get { return 0x50; } }

        public static string DeviceTypeName { get { return "TST001 Stepper Drive"; } }

        public override int DeviceType { get { return DeviceTypeID; } }

        #endregion

        #region Initialization

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();

            AddGetterSetterWithChannel(DeviceConstants.Getters.SC_GET_STEPPERSTATUSUPDATE, DeviceConstants.Setters.SC_SET_STEPPERSTATUSUPDATE, DeviceConstants.Requests.SC_REQ_STEPPERSTATUSUPDATE);
            AddGetterSetterWithChannel(DeviceConstants.Getters.SC_GET_STEPPERSTATUS, DeviceConstants.Setters.SC_SET_STEPPERSTATUS, DeviceConstants.Requests.SC_REQ_STEPPERSTATUS);
        }

        protected override bool InitializeSimulators()
        {
            var sim = new CoreDeviceSimulator(DeviceID, DeviceType, (byte)GenericDeviceBase.DestinationFilter.CHANNEL_BASE, this);

            sim.PopulateHeader((byte)GenericDeviceBase.DestinationFilter.CHANNEL_BASE, (uint)DeviceID, "TST001", 0x0010, new GenericModules.DeviceVersion((byte)HardwareVersion, 0x00, 0x01), DeviceTypeName, (ushort)HardwareVersion, 0x0000, 0x0000, 0x1);
            if (sim.InitializeSimulation(DeviceID))
            {
                AddSimulation((byte)GenericDeviceBase.DestinationFilter.CHANNEL_BASE, sim);
            }

            // The stepper simulator takes its actuator name from the first channel of the
            // construction definition and its motor version from the hardware version. A version
            // of 3 or above selects HDR50, and lower values such as 2 select HDR150.
            var sim2 = new StepperMotorSimulator(DeviceID, DeviceType, 0x21, this);
            sim2.PopulateHeader((byte)GenericDeviceBase.DestinationFilter.PARAM1_FILTER_CHANNEL_1, (uint)DeviceID, "TST001", 0x0010, new DeviceVersion((byte)HardwareVersion, 0x00, 0x01), DeviceTypeName, (ushort)HardwareVersion, 0x0000, 0x0000, 0x1);
            if (sim2.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[0].ActuatorName, HardwareVersion >= 3 ? MotorSimulator.MotorVersion.HDR50 : MotorSimulator.MotorVersion.HDR150))
            {
                AddSimulation(0x21, sim2);
            }

            // If either InitializeSimulation fails, fewer than two simulations are registered and
            // this returns false. For example, a registered core simulator with a failed stepper
            // simulator gives a count of 1.
            return SimulatorCount == 2;
        }
        #endregion
    }
}
