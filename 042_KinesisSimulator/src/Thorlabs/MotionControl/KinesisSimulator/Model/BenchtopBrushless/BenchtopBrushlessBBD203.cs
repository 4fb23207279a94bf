namespace Thorlabs.MotionControl.KinesisSimulator.Model.BenchtopBrushless
{
    using System;

    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

    /// <summary>
    /// The BeanchTop Brushless BBD203 three channel brushless DC servo controller.
    /// </summary>
    public class BenchtopBrushlessBBD203 : BenchtopBrushlessBase
    {
        #region Static Fields

        /// <summary>
        /// Gets Device Type ID.
        /// </summary>
        public static int DeviceTypeID
        {
            get
            {
                return 0x49;
            }
        }

        /// <summary>
        /// Gets Device type name.
        /// </summary>
        public static string DeviceTypeName
        {
            get
            {
                return "BBD203 3 Channel Brushless DC Servo Controller";
            }
        }

        #endregion

        #region Construction/Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="BenchtopBrushlessBBD203"/> class.
        /// </summary>
        /// <param name="definition">
        /// The definition.
        /// </param>
        /// <param name="simulationTypeID">
        /// The simulation type id.
        /// </param>
        /// <param name="deviceID">
        /// The device id.
        /// </param>
        /// <param name="serialNumber">
        /// The serial number.
        /// </param>
        public BenchtopBrushlessBBD203(ConstructionDefinition definition, GenericDeviceBase.LookupID simulationTypeID, long deviceID, String serialNumber)
            : base(definition, simulationTypeID, deviceID, serialNumber, DeviceTypeName, 3)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets device type.
        /// </summary>
        public override int DeviceType
        {
            get
            {
                return DeviceTypeID;
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes the simulators.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        protected override bool InitializeSimulators()
        {
            // The core card at 0x50 is always created here, with no check on the comms mode, and
            // its header reports address 0x11 with three bays.
            CoreDeviceSimulator core = new CoreDeviceSimulator(DeviceID, this.DeviceType, 0x50, this);
            core.PopulateHeader(0x11, (uint)DeviceID, "BBD203", (ushort)StateFlags.Active, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 3);
            if (core.InitializeSimulation(DeviceID))
            {
                this.AddSimulation(0x50, core);
            }

            // Three fixed bays at 0x21 to 0x23, one brushless drive card each, all sharing the
            // parent DeviceID as their serial.
            for (byte i = 0x21; i <= 0x23; i++)
            {
                MotorSimulator sim = new BrushlessMotorSimulator(DeviceID, this.DeviceType, i, this);
                sim.PopulateHeader(i, (uint)DeviceID, "BCC101", (ushort)StateFlags.InUse, new DeviceVersion((byte)HardwareVersion, 0, 1), "BCC101 Brushless Servo Drive Card", (ushort)HardwareVersion, 0, 0, 1);
                // Channel definitions are indexed from zero by bay address minus 0x21, so the
                // definition must hold at least three channels.
                if (sim.InitializeSimulation(DeviceID, ConstructionDefinition.Channels[i-0x21].ActuatorName, MotorSimulator.MotorVersion.Brushless))
                {
                    AddSimulation(i, sim);
                }
            }

            // Success needs the core card and all three channels registered.
            return SimulatorCount == 4;
        }

        public override void UpdateActuator(MotorSimulator simulator, string actuator)
        {
            if (simulator == null) return;

            simulator.PopulateHeader(simulator.Bay, (uint)DeviceID, "BCC101", (ushort)StateFlags.InUse, new DeviceVersion((byte)this.HardwareVersion, 0, 1), "BCC101 Brushless Servo Drive Card", (ushort)this.HardwareVersion, 0, 0, 1);
            // The channel of the construction definition matching the simulator's bay is updated.
            ConstructionDefinition.Channels[simulator.Bay - 0x21].ActuatorName = actuator;
            simulator.InitializeSimulation(DeviceID, actuator, MotorSimulator.MotorVersion.Brushless);

          
        }



        #endregion
    }
}
