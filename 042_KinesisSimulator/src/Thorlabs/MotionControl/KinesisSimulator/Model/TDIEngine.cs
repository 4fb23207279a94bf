/*
 * Simulates the two-channel TDI001 brushless servo controller as a GenericMotorDevice.
 * InitializeSimulators adds a core controller at 0x50 and one BCC101 brushless motor card per bay.
 * Each card is initialized with the actuator named for its channel in the ConstructionDefinition.
 * UpdateActuator later swaps a card's actuator by recording the new name in the definition and
 * reinitializing that same simulator.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class TDIEngine : GenericMotorDevice
    {
        #region Construction

        /// <summary>
        /// Registers as a BRUSHLESS_MOTOR of model type OTHER with 2 bays, so the definition must
        /// hold at least two channels.
        /// </summary>
        public TDIEngine(ConstructionDefinition definition, LookupID simulationTypeID, long deviceID, string serialNumber)
            : base(definition, DeviceConstants.MotorTypes.BRUSHLESS_MOTOR, DeviceConstants.ModelTypes.OTHER, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 2, 1, 1)
        {
        }

        public static int DeviceTypeID => 0x4D;
        public static string DeviceTypeName => "TDI001 2 Channel Brushless DC Servo Controller";
        public override int DeviceType => DeviceTypeID;

        #endregion

        #region Initialization

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            // The trigger getter, setter and request codes are registered per channel, after the
            // base motor handlers.
            AddGetterSetterWithChannel(DeviceConstants.Getters.TDC_GET_TRIGGER, DeviceConstants.Setters.TDC_SET_TRIGGER, DeviceConstants.Requests.TDC_REQ_TRIGGER);
        }

        protected override bool InitializeSimulators()
        {
            var simulator = new CoreDeviceSimulator(DeviceID, DeviceType, 0x50, this);
            simulator.PopulateHeader(0x11, (uint)DeviceID, "TDI001", 0x20, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 2);
            if (simulator.InitializeSimulation(DeviceID))
                AddSimulation(0x50, simulator);

            // Bay 0x21 reads Channels[0] and bay 0x22 reads Channels[1] for the actuator name.
            for (byte bay = 0x21; bay <= 0x22; ++bay)
            {
                MotorSimulator motor = new BrushlessMotorSimulator(DeviceID, DeviceType, bay, this);

                motor.PopulateHeader(bay, (uint)DeviceID, "BCC101", 0x10, new DeviceVersion((byte)HardwareVersion, 0, 1), "BCC101 Brushless Servo Drive Card", (ushort)HardwareVersion, 0, 0, 1);
                if (motor.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[bay - 0x21].ActuatorName, MotorSimulator.MotorVersion.Brushless))
                    AddSimulation(bay, motor);
            }

            // Expects 1 controller + 2 cards = 3.
            return SimulatorCount == 3;
        }

        /// <summary>
        /// Needs a simulator whose Bay is 0x21 or 0x22, since Bay - 0x21 indexes the channel list;
        /// a null simulator is ignored.
        /// </summary>
        public override void UpdateActuator(MotorSimulator simulator, string actuator)
        {
            if (simulator == null) return;
            simulator.PopulateHeader(simulator.Bay, (uint)DeviceID, "BCC101", 0x10, new DeviceVersion((byte)HardwareVersion, 0, 1), "BCC101 Brushless Servo Drive Card", (ushort)HardwareVersion, 0, 0, 1);

            // Storing the name keeps ConstructionDefinition in step with the card, so later reads
            // of the definition see the new actuator.
            ConstructionDefinition.Channels[simulator.Bay - 0x21].ActuatorName = actuator;
            // The existing simulator object is reinitialized in place with the new actuator; its
            // result is not used and AddSimulation is not called.
            simulator.InitializeSimulation(DeviceID, actuator, MotorSimulator.MotorVersion.Brushless);
        }

        #endregion
    }
}
