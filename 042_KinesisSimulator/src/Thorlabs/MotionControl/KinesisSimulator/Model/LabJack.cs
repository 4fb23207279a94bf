/*
 * Simulated motorised lab jacks, modelled on GenericMotorDevice as stepper devices with one motor.
 * The abstract LabJack fixes the motor and model type and adds per-channel power and
 * jog-with-backlash parameter handlers. LabJack050 and LabJack150 differ only in their names, and
 * each builds a CoreDeviceSimulator at key 0x50 and a StepperMotorSimulator at key 0x21. Each
 * header is filled before initialization, and a simulator is added only when its
 * InitializeSimulation succeeds, so InitializeSimulators returns true only when both simulators
 * are present.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public abstract class LabJack : GenericMotorDevice
    {
        /// <summary>
        /// Fixed per subclass and passed to the motor simulator instead of an actuator name from
        /// the construction definition.
        /// </summary>
        public abstract string ActuatorName { get; }

        /// <summary>
        /// Protected, so only subclasses construct it. Unlike CageRotator, deviceName comes before
        /// deviceID and serialNumber here, and subclasses pass their full DeviceTypeName as that
        /// name.
        /// </summary>
        protected LabJack(
            ConstructionDefinition definition,
            GenericDeviceBase.LookupID simulationTypeID,
            string deviceName,
            long deviceID,
            string serialNumber,
            int hardwareVersion)
            : base(definition, DeviceConstants.MotorTypes.STEPPER_MOTOR, DeviceConstants.ModelTypes.OTHER, simulationTypeID, deviceName, deviceID, serialNumber, 1, 1, hardwareVersion)
        {
        }
        /// <summary>
        /// Adds power and jog-with-backlash handlers on top of the base set but, unlike
        /// CageRotator, no trigger handler.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_POWERPARAMS, DeviceConstants.Setters.MOT_SET_POWERPARAMS, DeviceConstants.Requests.MOT_REQ_POWERPARAMS);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_JOGPARAMS_BLASH, DeviceConstants.Setters.MOT_SET_JOGPARAMS_BLASH, DeviceConstants.Requests.MOT_REQ_JOGPARAMS_BLASH);
        }
    }

    public class LabJack050 : LabJack
    {
        /// <summary>
        /// Both lab jacks share type ID 49, so DeviceType cannot tell them apart.
        /// </summary>
        public static int DeviceTypeID => 49;
        public override string ActuatorName => "MLJ050 Labjack";
        public static string DeviceTypeName => "MLJ050 Motorised Labjack";

        /// <summary>
        /// Takes no hardware version from the caller; the base always receives 3 as its hardware
        /// version argument.
        /// </summary>
        public LabJack050 (
            ConstructionDefinition definition,
            GenericDeviceBase.LookupID simulationTypeID,
            long deviceID,
            string serialNumber) 
            : base(definition, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 3)
        {
        }

        public override int DeviceType => DeviceTypeID;

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
        }

        protected override bool InitializeSimulators()
        {
            var controllerSimulator = new CoreDeviceSimulator(DeviceID, DeviceType, 0x50, this);
            controllerSimulator.PopulateHeader(0x50, (uint)DeviceID, "MLJ050", 0x10,
                                               new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName,
                                               (ushort)HardwareVersion, 0, 0, 1);
            // A failed controller initialization skips AddSimulation, so the final count check
            // fails.
            if (controllerSimulator.InitializeSimulation(DeviceID))
                AddSimulation(0x50, controllerSimulator);

            var motorSimulator = new StepperMotorSimulator(DeviceID, DeviceType, 0x21, this);
            motorSimulator.PopulateHeader(0x21, (uint)DeviceID, "MLJ050", 0x10,
                                          new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName,
                                          (ushort)HardwareVersion, 0, 0, 1);
            // Trinamics model regardless of hardware version, with this class's fixed
            // ActuatorName.
            if (motorSimulator.InitializeSimulation(DeviceID, ActuatorName, MotorSimulator.MotorVersion.Stepper_Trinamics))
                AddSimulation(0x21, motorSimulator);

            // True only when both the controller and the motor simulator were registered.
            return SimulatorCount == 2;
        }
    }

    public class LabJack150 : LabJack
    {
        public static int DeviceTypeID => 49;
        public override string ActuatorName => "MLJ150 Labjack";
        public static string DeviceTypeName => "MLJ150 Motorised Labjack";

        /// <summary>
        /// Built the same way as LabJack050 with the MLJ150 names; InitializeSimulators below
        /// mirrors that class step for step.
        /// </summary>
        public LabJack150(
            ConstructionDefinition definition,
            GenericDeviceBase.LookupID simulationTypeID,
            long deviceID,
            string serialNumber)
            : base(definition, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 3)
        {
        }

        public override int DeviceType => DeviceTypeID;

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
        }

        protected override bool InitializeSimulators()
        {
            var controllerSimulator = new CoreDeviceSimulator(DeviceID, DeviceType, 0x50, this);
            controllerSimulator.PopulateHeader(0x50, (uint) DeviceID, "MLJ150", 0x10,
                                               new DeviceVersion((byte) HardwareVersion, 0, 1), DeviceTypeName,
                                               (ushort)HardwareVersion, 0, 0, 1);
            if (controllerSimulator.InitializeSimulation(DeviceID))
                AddSimulation(0x50, controllerSimulator);

            var motorSimulator = new StepperMotorSimulator(DeviceID, DeviceType, 0x21, this);
            motorSimulator.PopulateHeader(0x21, (uint) DeviceID, "MLJ150", 0x10,
                                          new DeviceVersion((byte) HardwareVersion, 0, 1), DeviceTypeName,
                                          (ushort)HardwareVersion, 0, 0, 1);
            // As in LabJack050, a failed motor initialization is not added and makes the count
            // check below fail.
            if (motorSimulator.InitializeSimulation(DeviceID, ActuatorName, MotorSimulator.MotorVersion.Stepper_Trinamics))
                AddSimulation(0x21, motorSimulator);

            return SimulatorCount == 2;
        }
    }
}
