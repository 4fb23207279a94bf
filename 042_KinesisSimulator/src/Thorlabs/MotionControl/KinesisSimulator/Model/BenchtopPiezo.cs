/*
 * Defines benchtop piezo drive units built on GenericPiezoDevice. The abstract BenchtopPiezo fixes
 * the BENCHTOP model type and lets each subclass supply its name and bay count. BenchtopPiezo3 and
 * BenchtopPiezo1 register status-acknowledge, zero, and per-channel IO and display handlers after
 * the inherited ones. Their InitializeSimulators methods create simulators at bus addresses and
 * add each one only if InitializeSimulation returns true. They report success only when the
 * expected number of simulators was added.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public abstract class BenchtopPiezo : GenericPiezoDevice
    {
        #region Construction

        /// <summary>
        /// bays is forwarded to the base, and the literal 1 after it is the same for every subclass
        /// shown.
        /// </summary>
        protected BenchtopPiezo(GenericDeviceBase.LookupID simulationTypeID, string deviceName, long deviceID, string serialNumber, int bays, int hardwareVersion)
            : base(DeviceConstants.ModelTypes.BENCHTOP, simulationTypeID, deviceName, deviceID, serialNumber, bays, 1, hardwareVersion)
        {

        }

        #endregion

        #region Initialization

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
        }

        #endregion
    }

    /// <summary>
    /// Three-channel unit made of a core controller simulator plus three piezo card simulators.
    /// </summary>
    public class BenchtopPiezo3 : BenchtopPiezo
    {
        #region Construction

        public BenchtopPiezo3(GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber, int hardwareVersion)
            : base(simulationTypeID, DeviceTypeName, deviceID, serialNumber, 3, hardwareVersion)
        {
        }

        public static int DeviceTypeID => 0x47;
        public static string DeviceTypeName => "BPC303 3 Ch Piezo Drive Unit";
        public override int DeviceType => DeviceTypeID;

        #endregion

        #region Initialization

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            // Each action looks up the PiezoSimulator for the message's destination address and
            // delegates to it, so it depends on the bays registered in InitializeSimulators.
            AddAction(DeviceConstants.Commands.PZ_ACK_PZSTATUSUPDATE, (cmd, destination, bytes) =>
            {
                return GetSimulation<PiezoSimulator>(destination).AckStatus(cmd);
            });

            AddAction(DeviceConstants.Commands.PZ_SET_ZERO, (cmd, destination, bytes) =>
            {
                return GetSimulation<PiezoSimulator>(destination).SimulateZero(cmd);
            });

            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_IOSETTINGS, DeviceConstants.Setters.PZ_SET_IOSETTINGS, DeviceConstants.Requests.PZ_REQ_IOSETTINGS);

            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_TPZ_DISPSETTINGS, DeviceConstants.Setters.PZ_SET_TPZ_DISPSETTINGS, DeviceConstants.Requests.PZ_REQ_TPZ_DISPSETTINGS);
        }

        protected override bool InitializeSimulators()
        {
            // The controller simulator is created for address 0x50, but its header takes 0x11 as
            // first argument. The cards below use their bay address for both.
            var simulator = new CoreDeviceSimulator(DeviceID, DeviceType, 0x50, this);
            simulator.PopulateHeader(0x11, (uint)DeviceID, "BPC303", 0x12, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 3);
            if (simulator.InitializeSimulation(DeviceID))
                AddSimulation(0x50, simulator);

            // Bays 0x21, 0x22 and 0x23 give three cards, each a BenchtopPiezoSimulator with a
            // PCC101 card header.
            for (byte bay = 0x21; bay <= 0x23; ++bay)
            {
                PiezoSimulator motor = new BenchtopPiezoSimulator(DeviceID, DeviceType, bay, this);

                motor.PopulateHeader(bay, (uint)DeviceID, "PCC101", 0x12, new DeviceVersion((byte)HardwareVersion, 0, 1), "PCC101 Piezo Controller Card", (ushort)HardwareVersion, 0, 0, 1);
                // 750 and 75 are passed unchanged to every card, and a card whose initialization
                // fails is not added.
                if (motor.InitializeSimulation(DeviceID, 750, 75))
                    AddSimulation(bay, motor);
            }

            // Expects 1 controller + 3 cards = 4, so a single failed card makes this false.
            return SimulatorCount == 4;
        }

        #endregion
    }

    /// <summary>
    /// Single-channel unit with no separate controller simulator: one piezo simulator sits at 0x50.
    /// </summary>
    public class BenchtopPiezo1 : BenchtopPiezo
    {
        #region Construction

        public BenchtopPiezo1(GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber, int hardwareVersion)
            : base(simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, hardwareVersion)
        {
        }

        public static int DeviceTypeID => 0x29;
        public static string DeviceTypeName => "BPC301 1 Ch Piezo Drive Unit";
        public override int DeviceType => DeviceTypeID;

        #endregion

        #region Initialization

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            AddAction(DeviceConstants.Commands.PZ_ACK_PZSTATUSUPDATE, (cmd, destination, bytes) =>
            {
                return GetSimulation<PiezoSimulator>(destination).AckStatus(cmd);
            });

            AddAction(DeviceConstants.Commands.PZ_SET_ZERO, (cmd, destination, bytes) =>
            {
                return GetSimulation<PiezoSimulator>(destination).SimulateZero(cmd);
            });

            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_IOSETTINGS, DeviceConstants.Setters.PZ_SET_IOSETTINGS, DeviceConstants.Requests.PZ_REQ_IOSETTINGS);

            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_TPZ_DISPSETTINGS, DeviceConstants.Setters.PZ_SET_TPZ_DISPSETTINGS, DeviceConstants.Requests.PZ_REQ_TPZ_DISPSETTINGS);
        }

        protected override bool InitializeSimulators()
        {
            // Here the piezo simulator itself is created for 0x50, and its header's first argument
            // is also 0x50.
            PiezoSimulator simulator = new BenchtopPiezoSimulator(DeviceID, DeviceType, 0x50, this);
            simulator.PopulateHeader(0x50, (uint)DeviceID, "BPC301", 0x12, new DeviceVersion((byte)HardwareVersion, 0, 1), "BPC301 1 Ch Piezo Drive Unit", (ushort)HardwareVersion, 0, 0, 1);
            if (simulator.InitializeSimulation(DeviceID, 750, 75))
                AddSimulation(0x50, simulator);

            // True only if that one simulator initialized and was added.
            return SimulatorCount == 1;
        }

        #endregion
    }
}
