/*
 * Models a single-channel brushless servo cube that adds trigger parameter handlers and builds one
 * BrushlessMotorSimulator keyed 80. Its header carries the "KBD101" model code and a version
 * derived from HardwareVersion. UpdateActuator later rebuilds that header and reruns the
 * simulation setup for a new channel 0 actuator.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class KCubeBrushlessMotor : GenericKCubeMotor
    {
        public static int DeviceTypeID => 28;
        public static string DeviceTypeName => "KBD101 Brushless Servo Driver";

        public KCubeBrushlessMotor(ConstructionDefinition definition, GenericDeviceBase.LookupID simulationTypeID, 
            long deviceID, string serialNumber, int hardwareVersion)
            : base(definition, MotorTypes.BRUSHLESS_MOTOR, ModelTypes.TCUBE, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, 1, hardwareVersion)
        { }

        public override int DeviceType => DeviceTypeID;

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            AddGetterSetterWithChannel(Getters.MOT_GET_TRIGGER_PARAMS, Setters.MOT_SET_TRIGGER_PARAMS, Requests.MOT_REQ_TRIGGER_PARAMS);
        }

        protected override bool InitializeSimulators()
        {
            var sim = new BrushlessMotorSimulator(DeviceID, DeviceType, 80, this);
            // The third version byte depends on the hardware version: HardwareVersion 1 gives
            // DeviceVersion(1, 0, 6), while any other value, such as 2, gives (2, 0, 3).
            sim.PopulateHeader(80, (uint)DeviceID, "KBD101", 16,
                new DeviceVersion((byte)HardwareVersion, 0, (byte)(HardwareVersion == 1 ? 6 : 3)), 
                DeviceTypeName, (ushort)HardwareVersion, 0, 19, 1);
            if (sim.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[0].ActuatorName, MotorSimulator.MotorVersion.Brushless))
                AddSimulation(80, sim);

            // Success means exactly one simulation is registered; if InitializeSimulation returns
            // false, AddSimulation is skipped and this reports false.
            return SimulatorCount == 1;
        }

        public override void UpdateActuator(MotorSimulator simulator, string actuator)
        {
            // A null simulator leaves both the header and the channel 0 actuator name untouched.
            if(simulator == null)
                return;

            simulator.PopulateHeader(80, (uint)DeviceID, "KBD101", 16,
                new DeviceVersion((byte)HardwareVersion, 0, (byte)(HardwareVersion == 1 ? 6 : 3)), 
                DeviceTypeName, (ushort)HardwareVersion, 0, 19, 1);
            // Storing the name on channel 0 keeps ConstructionDefinition in step, so a later
            // InitializeSimulators picks up the new actuator.
            ConstructionDefinition.Channels[0].ActuatorName = actuator;
            simulator.InitializeSimulation(DeviceID, actuator, MotorSimulator.MotorVersion.Brushless);
        }
    }
}
