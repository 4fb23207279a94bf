/*
 * Simulates a three-channel benchtop brushless servo controller as one core simulator for the
 * controller plus one brushless motor simulator for each drive-card bay. The constructor hands
 * fixed motor type, model type, three channels and default versions to the generic motor device.
 * The overridden hooks add per-channel brushless parameter commands and build the simulators. Bays
 * 33 to 35 map to construction channels 0 to 2, and UpdateActuator uses the same offset to change
 * a bay's actuator later.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class BenchtopBrushlessMotor : GenericMotors.GenericMotorDevice
    {
        public static int DeviceTypeID => 73;
        public static string DeviceTypeName => "BBD203 3 Channel Brushless DC Servo Controller";

        public BenchtopBrushlessMotor(GenericModules.ConstructionDefinition definition, GenericModules.GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber)
            :
            base(
                definition,
                GenericModules.DeviceConstants.MotorTypes.BRUSHLESS_MOTOR,
                GenericModules.DeviceConstants.ModelTypes.BENCHTOP,
                simulationTypeID,
                DeviceTypeName,
                deviceID,
                serialNumber,
                3, //_channelCount
                1, //_defaultHardwareVersion
                1  //_defaultModelVersion
                )
        { }

        public override int DeviceType => DeviceTypeID;

        protected override void InitializeCommandHandlers()
        {
            // The generic handlers are registered first, and the brushless parameter getter,
            // setter and request are then added for each channel.
            base.InitializeCommandHandlers();
            AddGetterSetterWithChannel(
                GenericModules.DeviceConstants.Getters.REQ_BRUSHLESSPARAMS,
                GenericModules.DeviceConstants.Setters.SET_BRUSHLESSPARAMS,
                GenericModules.DeviceConstants.Requests.REQ_BRUSHLESSPARAMS
                );
        }

        protected override bool InitializeSimulators()
        {
            // The controller's core simulator sits at address 80, and its header reports three
            // children, one for each drive-card bay created below.
            GenericModules.CoreDeviceSimulator cds = new GenericModules.CoreDeviceSimulator(DeviceID, DeviceType, 80, this);
            cds.PopulateHeader(
                (byte)0x11, //_dest
                (uint)DeviceID, //_source
                "BBD203", //_partNumber
                32, //_hardwareType
                new GenericModules.DeviceVersion((byte)HardwareVersion, 0, 1), //_firmwareVersion
                DeviceTypeName, //_notes 
                (ushort)HardwareVersion, //_hardwareVersion
                0, //_modificationState
                0, //_numChannels
                3 //_numChildren
                );
            // It is added only when initialization succeeds, so a failure here lowers the count
            // checked at the end.
            if (cds.InitializeSimulation(DeviceID))
                AddSimulation(80, cds);
            // Each bay maps to a construction channel by subtracting 33: bay 34, for example,
            // takes its actuator name from Channels[1].
            for (byte bay = 33; bay <= 35; bay++)
            {
                GenericMotors.MotorSimulator ms = new GenericMotors.BrushlessMotorSimulator(DeviceID, DeviceType, bay, this);
                ms.PopulateHeader(
                    bay, //_bay
                    (uint)DeviceID, //_source
                    "BCC101", //_partNumber
                    16, //_hardwareType, 
                    new GenericModules.DeviceVersion((byte)HardwareVersion, 0, 1), //_firmwareVersion
                    "BCC101 Brushless Servo Drive Card", //_notes 
                    (ushort)HardwareVersion, //_hardwareVersion
                    0, //_modificationState
                    0, //_numChannels
                    1 //_numChildren
                    );
                if (ms.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[bay - 33].ActuatorName, GenericMotors.MotorSimulator.MotorVersion.Brushless))
                    AddSimulation(bay, ms);
            }

            // Succeeds only when the core simulator and all three bay simulators were added: 1 + 3
            // = 4.
            return SimulatorCount == 4;
        }

        public override void UpdateActuator(GenericMotors.MotorSimulator simulator, string actuator)
        {
            // A null simulator is ignored without changing the definition.
            if (null == simulator)
                return;

            // The header is rewritten with the same values used at creation before the simulator
            // is reinitialized for the new actuator.
            simulator.PopulateHeader(
                    simulator.Bay, //_bay
                    (uint)DeviceID, //_source
                    "BCC101", //_partNumber
                    16, //_hardwareType, 
                    new GenericModules.DeviceVersion((byte)HardwareVersion, 0, 1), //_firmwareVersion
                    "BCC101 Brushless Servo Drive Card", //_notes 
                    (ushort)HardwareVersion, //_hardwareVersion
                    0, //_modificationState
                    0, //_numChannels
                    1 //_numChildren
                    );
            // The new actuator is written to the channel slot that InitializeSimulators reads, so
            // the definition matches the live simulator.
            ConstructionDefinition.Channels[simulator.Bay - 33].ActuatorName = actuator;
            simulator.InitializeSimulation(DeviceID, actuator, GenericMotors.MotorSimulator.MotorVersion.Brushless);
        }
    }
}
