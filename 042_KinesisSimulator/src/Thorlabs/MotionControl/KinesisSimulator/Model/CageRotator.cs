/*
 * Simulated cage rotation stages, built on GenericMotorDevice as stepper-motor devices with one
 * motor. The abstract CageRotator fixes the motor and model type and registers per-channel power,
 * jog-with-backlash and trigger parameter handlers. CageRotator1 and CageRotator2 supply the names
 * and each build two simulators: a CoreDeviceSimulator at key 0x50 and a StepperMotorSimulator at
 * key 0x21. Each header is filled before its simulator is initialized, and a simulator is
 * registered only if initialization succeeds.
 */
using System.Runtime.CompilerServices;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public abstract class CageRotator : GenericMotorDevice
    {
        /// <summary>
        /// The name the subclasses pass to the motor simulator's InitializeSimulation, used in
        /// place of an actuator name taken from the construction definition.
        /// </summary>
        public abstract string ActuatorName { get; }

        /// <summary>
        /// Subclasses pass a short model name as deviceName, while their longer DeviceTypeName goes
        /// into the simulator headers.
        /// </summary>
        public CageRotator(
            ConstructionDefinition definition,
            GenericDeviceBase.LookupID simulationTypeID,
            long deviceID,
            string serialNumber,
            string deviceName,
            int hardwareRevision) 
            : base(definition, DeviceConstants.MotorTypes.STEPPER_MOTOR, DeviceConstants.ModelTypes.OTHER, simulationTypeID, deviceName, deviceID, serialNumber, 1, 1, hardwareRevision)
        {
        }

        /// <summary>
        /// Calls the base first, so these three getter/setter/request groups are added on top of
        /// the generic motor handlers; both subclasses inherit them unchanged.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();

            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_POWERPARAMS, DeviceConstants.Setters.MOT_SET_POWERPARAMS, DeviceConstants.Requests.MOT_REQ_POWERPARAMS);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_JOGPARAMS_BLASH, DeviceConstants.Setters.MOT_SET_JOGPARAMS_BLASH, DeviceConstants.Requests.MOT_REQ_JOGPARAMS_BLASH);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_TRIG, DeviceConstants.Setters.MOT_SET_TRIG, DeviceConstants.Requests.MOT_REQ_TRIG);
        }
    }

    public class CageRotator1 : CageRotator
    {
        /// <summary>
        /// Shares DeviceTypeID 55 with CageRotator2, so DeviceType does not tell the two apart;
        /// they differ only in their name strings.
        /// </summary>
        public static int DeviceTypeID => 55;
        public override string ActuatorName => "K10CR1 Rotation Stage";
        public static string DeviceTypeName => "K10CR1 Rotation Stage";

        public CageRotator1(
            ConstructionDefinition definition, 
            GenericDeviceBase.LookupID simulationTypeID, 
            long deviceID, 
            string serialNumber, 
            int hardwareRevision) :
            base(definition, simulationTypeID, deviceID, serialNumber, "K10CR1", hardwareRevision)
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
            controllerSimulator.PopulateHeader(0x50, (uint)DeviceID, "K10CR1", 0x10,
                                               new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName,
                                               (ushort)HardwareVersion, 0, 0, 1);
            // A failed InitializeSimulation skips AddSimulation, leaving SimulatorCount below 2 so
            // the method returns false.
            if (controllerSimulator.InitializeSimulation(DeviceID))
                AddSimulation(0x50, controllerSimulator);

            var motorSimulator = new StepperMotorSimulator(DeviceID, DeviceType, 0x21, this);
            motorSimulator.PopulateHeader(0x21, (uint)DeviceID, "K10CR1", 0x10,
                                          new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName,
                                          (ushort)HardwareVersion, 0, 0, 1);
            // Always uses the Trinamics stepper model whatever the hardware version, unlike the
            // benchtop controllers, which choose by version.
            if (motorSimulator.InitializeSimulation(DeviceID, ActuatorName, MotorSimulator.MotorVersion.Stepper_Trinamics))
                AddSimulation(0x21, motorSimulator);

            // True only when both the controller and the motor simulator were registered.
            return SimulatorCount == 2;
        }
    }

    public class CageRotator2 : CageRotator
    {
        /// <summary>
        /// Same type ID as CageRotator1; the K10CR2 names are the only difference, and
        /// InitializeSimulators below repeats the CageRotator1 steps with them.
        /// </summary>
        public static int DeviceTypeID => 55;
        public override string ActuatorName => "K10CR2 Rotation Stage";
        public static string DeviceTypeName => "K10CR2 Rotation Stage";

        public CageRotator2(
            ConstructionDefinition definition,
            GenericDeviceBase.LookupID simulationTypeID,
            long deviceID,
            string serialNumber,
            int hardwareRevision) :
            base(definition, simulationTypeID, deviceID, serialNumber, "K10CR2", hardwareRevision)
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
            controllerSimulator.PopulateHeader(0x50, (uint)DeviceID, "K10CR2", 0x10,
                                               new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName,
                                               (ushort)HardwareVersion, 0, 0, 1);
            if (controllerSimulator.InitializeSimulation(DeviceID))
                AddSimulation(0x50, controllerSimulator);

            var motorSimulator = new StepperMotorSimulator(DeviceID, DeviceType, 0x21, this);
            motorSimulator.PopulateHeader(0x21, (uint)DeviceID, "K10CR2", 0x10,
                                          new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName,
                                          (ushort)HardwareVersion, 0, 0, 1);
            // Fixed Trinamics model and this class's own ActuatorName, as in CageRotator1.
            if (motorSimulator.InitializeSimulation(DeviceID, ActuatorName, MotorSimulator.MotorVersion.Stepper_Trinamics))
                AddSimulation(0x21, motorSimulator);

            return SimulatorCount == 2;
        }
    }
}
