/*
 * Simulates a single-axis benchtop DC servo unit with device type 43. InitializeSimulators builds
 * a core simulator and one DC motor simulator, and registers each one only if its own
 * initialization succeeds. AddMotorStatus replaces the status messages that the base registers
 * with a DC-specific status getter.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.BenchtopDCServo
{
    public class BenchtopDCServoBDC101: BenchtopDCServoBase
    {
        public static int DeviceTypeID => 43;

        public static string DeviceTypeName => "BDC101 1 Ch DC Servo Unit";

        public BenchtopDCServoBDC101(ConstructionDefinition definition, LookupID simulationTypeID, long deviceID, string serialNumber, int hardwareVersion) : base(definition, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, 1, hardwareVersion)
        {}

        protected override bool InitializeSimulators()
        {
            CoreDeviceSimulator coreSimulator = new CoreDeviceSimulator(DeviceID, DeviceType, 80, this);
            coreSimulator.PopulateHeader((byte)17, (uint)DeviceID, "BDC101", (ushort)32, new DeviceVersion((byte)HardwareVersion, 0, 6), DeviceTypeName,
                                            (ushort)HardwareVersion, (ushort)0, (ushort)0, (ushort)1);
            // Registration depends on InitializeSimulation succeeding, and the count check at the
            // end relies on that.
            if (coreSimulator.InitializeSimulation(DeviceID))
                AddSimulation(80, coreSimulator);

            MotorSimulator simulators = new DCMotorSimulator(DeviceID, DeviceType, (byte)80, this);
            simulators.PopulateHeader((byte)80, (uint)DeviceID, "BDC101", (ushort)32, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName,
                                                (ushort)HardwareVersion, (ushort)0, (ushort)0, (ushort)1);
            // The construction definition must hold at least one channel, because the first
            // channel's actuator name configures the motor.
            if (simulators.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[0].ActuatorName, MotorSimulator.MotorVersion.DCMotor))
                AddSimulation(80, simulators);


            // True only if both simulators were added; if either initialization fails, the count
            // stays at 1 or 0.
            return (SimulatorCount == 2);
        }

        public override void AddMotorStatus()
        {
            // The base runs first so that the two removals below act on the requests it has just
            // registered.
            base.AddMotorStatus();

            //Remove shared bits between DC and Stepper
            RemoveRequest(DeviceConstants.Requests.MOT_REQ_STATUSUPDATE);
            RemoveRequest(DeviceConstants.Requests.MOT_REQ_DCSTATUSUPDATE);

            // Registers the DC status getter with a default setter value, answered by the generic
            // status-update request.
            AddGetterSetterWithChannel(DeviceConstants.Getters.MGMSG_MOT_GET_DCSTATUSUPDATE,
                default(DeviceConstants.Setters), DeviceConstants.Requests.MGMSG_MOT_REQ_STATUSUPDATE);
        }

        public override int DeviceType => DeviceTypeID;
    }
}
