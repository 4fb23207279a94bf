using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    /// <summary>
    /// Class representing a simulation of a TSG001 device.
    /// </summary>
    public class TCubeStrainGauge : GenericStrainGaugeDevice
    {
        /// <summary>
        /// Numeric device type reported by DeviceType; static so it can be read without an
        /// instance.
        /// </summary>
        public static int DeviceTypeID
        {
            get;
        } = 84;

        /// <summary>
        /// Display name, also passed to the base constructor and written into each simulator
        /// header.
        /// </summary>
        public static string DeviceTypeName
        {
            get;
        } = "TSG001 Strain Gauge Reader";

        /// <summary>
        /// Construct a simulation of a TSG001A instrument.
        /// </summary>
        /// <param name="simulationTypeID"></param>
        /// <param name="deviceID"></param>
        /// <param name="serialNumber"></param>
        public TCubeStrainGauge(GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber) :
            base(DeviceConstants.ModelTypes.TCUBE, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, 1)
        {
        }

        /// <summary>
        /// Gets the type of the device. See <see cref="T:Thorlabs.MotionControl.KinesisSimulator.Model.DeviceConstants.DeviceTypeIDs" />.
        /// </summary>
        /// <value>
        /// The type of the device. See <see cref="T:Thorlabs.MotionControl.KinesisSimulator.Model.DeviceConstants.DeviceTypeIDs" />.
        /// </value>
        public override int DeviceType => DeviceTypeID;

        /// <summary>
        /// Initializes the command handlers. See <see cref="P:Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.GenericDeviceBase.CommandActions" />.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            // Keep the base handlers; the line below only adds the status acknowledgement on top
            // of them.
            base.InitializeCommandHandlers();
            // Routes the acknowledgement to the strain gauge simulator at the message destination
            // address.
            AddAction(DeviceConstants.Commands.PZ_ACK_PZSTATUSUPDATE, (cmd, destination, bytes) => GetSimulation<StrainGaugeSimulator>(destination).AckStatus(cmd));
        }

        /// <summary>
        /// Initializes the simulators. See <see cref="M:Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.GenericDeviceBase.InitializeSimulators" />.
        /// </summary>
        /// <returns></returns>
        protected override bool InitializeSimulators()
        {
            // The core simulator answers at address 0x50, separate from the strain gauge channel
            // at 0x21.
            CoreDeviceSimulator simulator = new CoreDeviceSimulator(DeviceID, DeviceType, 0x50, this);
            simulator.PopulateHeader(0x50, (uint)DeviceID, "TSG001", 0x12, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 1);
            if (simulator.InitializeSimulation(DeviceID))
            {
                AddSimulation(0x50, simulator);
            }

            // Declared as the base StrainGaugeSimulator type but built as
            // TCubeStrainGaugeSimulator, so the handler above finds it by its base type.
            StrainGaugeSimulator TCubeStrainGaugeSimulator = new TCubeStrainGaugeSimulator(DeviceID, DeviceType, 0x21, this);
            TCubeStrainGaugeSimulator.PopulateHeader(0x21, (uint)DeviceID, "TSG001", 0x12, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 1);
            if (TCubeStrainGaugeSimulator.InitializeSimulation(DeviceID))
            {
                AddSimulation(0x21, TCubeStrainGaugeSimulator);
            }
            
            // Succeeds only if both simulators initialized; a failure in either leaves the count
            // below 2.
            return SimulatorCount == 2;
        }

    }
}
