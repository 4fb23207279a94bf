/*
 * Simulated benchtop stepper controllers with one and three channels. In InitializeSimulators,
 * each class builds a CoreDeviceSimulator keyed at 0x50 and one StepperMotorSimulator per channel.
 * Each simulator's header is filled before it is initialized, and the simulator is registered with
 * AddSimulation only when initialization succeeds. The stepper model is chosen from
 * HardwareVersion. Success is reported by comparing SimulatorCount with the number of simulators
 * the class expects.
 */
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class BenchtopStepperMotor1 : BenchtopStepperMotor
    {
        public static int DeviceTypeID => 40;
        public static string DeviceTypeName => "BSC101 1 Ch Stepper Drive Unit";

        /// <summary>
        /// The argument that is 1 here is 3 in BenchtopStepperMotor3, matching the number of motor
        /// simulators each class builds.
        /// </summary>
        public BenchtopStepperMotor1(
            ConstructionDefinition definition,
            GenericDeviceBase.LookupID simulationTypeID,
            long deviceID,
            string serialNumber,
            int hardwareVersion) 
            : base(definition, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, 1, hardwareVersion)
        {
        }

        /// <summary>
        /// Adds no handlers beyond the base set; only the three-channel class also registers the
        /// step-configuration getter, setter and request.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
        }
        protected override bool InitializeSimulators()
        {

            var controllerSimulator = new CoreDeviceSimulator(DeviceID, DeviceType, 0x50, this);
            controllerSimulator.PopulateHeader(0x11, (uint)DeviceID, "BSC101", 0x20,
                                               new DeviceVersion((byte)HardwareVersion, 0, 6), DeviceTypeName,
                                               (ushort)HardwareVersion, 0, 0, 1);
            // A controller whose InitializeSimulation returns false is never added, which leaves
            // SimulatorCount short so the method returns false.
            if (controllerSimulator.InitializeSimulation(DeviceID))
                AddSimulation(0x50, controllerSimulator);

            var motorSimulator = new StepperMotorSimulator(DeviceID, DeviceType, 0x21, this);
            motorSimulator.PopulateHeader(0x21, (uint)DeviceID, "BSC101", 0x20,
                                          new DeviceVersion((byte)HardwareVersion, 0, 6), DeviceTypeName,
                                          (ushort)HardwareVersion, 0, 0, 1);
            // Hardware version 3 or higher selects the Trinamics stepper model and lower versions
            // select BSC001; for example, version 2 gives Stepper_BSC001 and version 3 gives
            // Stepper_Trinamics.
            if (motorSimulator.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[0].ActuatorName,
                                                    (HardwareVersion >= 3)
                                                        ? MotorSimulator.MotorVersion.Stepper_Trinamics
                                                        : MotorSimulator.MotorVersion.Stepper_BSC001))
                AddSimulation(0x21, motorSimulator);

            // True only when both the controller and the motor simulator were added.
            return SimulatorCount == 2;
        }
        public override int DeviceType => DeviceTypeID;
    }

    public class BenchtopStepperMotor3 : BenchtopStepperMotor
    {
        public static int DeviceTypeID => 70;
        public static string DeviceTypeName => "BSC203 3 Channel Motor Controller";

        public BenchtopStepperMotor3(
            ConstructionDefinition definition,
            GenericDeviceBase.LookupID simulationTypeID,
            long deviceID,
            string serialNumber,
            int hardwareVersion) 
            : base(definition, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 3, 1, hardwareVersion)
        {
        }

        public override int DeviceType => DeviceTypeID;
        /// <summary>
        /// Registers per-channel step-configuration get, set and request messages on top of the
        /// base handlers, which the one-channel class does not do.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();

            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_STEPCONFIG, DeviceConstants.Setters.MOT_SET_STEPCONFIG, DeviceConstants.Requests.MOT_REQ_STEPCONFIG);
        }

        protected override bool InitializeSimulators()
        {
            var controllerSimulator = new CoreDeviceSimulator(DeviceID, DeviceType, 0x50, this);
            controllerSimulator.PopulateHeader(0x11, (uint)DeviceID, "BSC203", 0x20,
                                               new DeviceVersion((byte)HardwareVersion, 0, 11), DeviceTypeName,
                                               (ushort)HardwareVersion, 0, 0, 3);
            if (controllerSimulator.InitializeSimulation(DeviceID))
                AddSimulation(0x50, controllerSimulator);

            // Channel keys run from 0x21 to 0x23 inclusive, and subtracting chanStart turns each
            // key into a zero-based index into ConstructionDefinition.Channels. So 0x21 reads
            // Channels[0], 0x22 reads Channels[1] and 0x23 reads Channels[2], which means the
            // definition must hold at least three channels.
            const byte chanStart = 0x21;
            const byte chanEnd = 0x23;
            for (byte chan = chanStart; chan <= chanEnd; chan++)
            {
                var motorSimulator = new StepperMotorSimulator(DeviceID, DeviceType, chan, this);
                // Each channel's header carries its own key and a card model name, not the BSC203
                // controller name used above.
                motorSimulator.PopulateHeader(chan, (uint) DeviceID, "SCC001", 0x10, 
                                                new DeviceVersion((byte) HardwareVersion, 0, 11),
                                                "SCC101 Stepper Drive Card", (ushort) HardwareVersion, 0, 0, 1);
                if (motorSimulator.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[chan-chanStart].ActuatorName,
                                                    (HardwareVersion >= 3)
                                                        ? MotorSimulator.MotorVersion.Stepper_Trinamics
                                                        : MotorSimulator.MotorVersion.Stepper_BSC001))
                    AddSimulation(chan, motorSimulator);

            }

            // Expects the controller plus three channel simulators; any failed initialization
            // leaves the count below 4.
            return SimulatorCount == 4;
        }
    }
}
