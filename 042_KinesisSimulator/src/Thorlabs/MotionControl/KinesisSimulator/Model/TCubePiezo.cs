/*
 * Models a piezo drive that runs two simulations: a CoreDeviceSimulator at address 0x50 and a
 * TCubePiezoSimulator at 0x21, given identical header fields apart from the address.
 * InitializeCommandHandlers adds to the base handlers a status acknowledgement, a
 * position-control-mode entry, and channel-aware output-volts and status-bits entries.
 * InitializeSimulators succeeds only if both simulations are initialized and registered.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.GenericDeviceBase;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    /// <summary>
    /// Model for TPZ001 Piezo Drive
    /// </summary>
    public class TCubePiezo : GenericPiezoDevice
    {
        #region ConstructorsInitializers

        /// <summary>
        /// Initializes a new instance of the <see cref="TCubePiezo"/> class.
        /// </summary>
        /// <param name="simulationTypeID"></param>
        /// <param name="deviceID">The device identifier.</param>
        /// <param name="serialNumber">The serial number.</param>
        public TCubePiezo(LookupID simulationTypeID, long deviceID, string serialNumber)
            : base(DeviceConstants.ModelTypes.TCUBE, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, 1, 2)
        {
        }

        #endregion

        #region PublicProperties
        /// <summary>
        /// The sim model type id
        /// </summary>
        public static int DeviceTypeID
        {
            get
            {
                return 81;
            }
        }

        /// <summary>
        /// The sim model type name
        /// </summary>
        public static string DeviceTypeName
        {
            get
            {
                return "TPZ001 Piezo Drive";
            }
        }

        public override int DeviceType
        {
            get
            {
                // Returns the static DeviceTypeID, so the instance and static ids always agree.
                return DeviceTypeID;
            }
        }

        #endregion

        #region Command Handlers

        /// <summary>
        /// Initializes the command handlers.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            // Base handlers are registered first, then the piezo-specific ones.
            base.InitializeCommandHandlers();

            // The acknowledgement resolves the simulation at the message destination as a
            // CoreDeviceSimulator and passes it only the command.
            AddAction(DeviceConstants.Commands.PZ_ACK_PZSTATUSUPDATE, (cmd, destination, bytes) => GetSimulation<CoreDeviceSimulator>(destination).AckStatus(cmd));

            // Position control mode uses AddGetterSetter without a channel, unlike the two entries
            // below it.
            AddGetterSetter(Getters.PZ_GET_POSCONTROLMODE, Setters.PZ_SET_POSCONTROLMODE, Requests.PZ_REQ_POSCONTROLMODE);

            AddGetterSetterWithChannel(Getters.PZ_GET_OUTPUTVOLTS, Setters.PZ_SET_OUTPUTVOLTS, Requests.PZ_REQ_OUTPUTVOLTS);
            AddGetterSetterWithChannel(Getters.PZ_GET_PZSTATUSBITS, Setters.PZ_SET_PZSTATUSBITS, Requests.PZ_REQ_PZSTATUSBITS);
        }

        #endregion

        #region Simulator Initializers

        /// <summary>
        /// Initializes the simulators.
        /// </summary>
        /// <returns></returns>
        protected override bool InitializeSimulators()
        {
            // The core simulator is keyed at 0x50.
            CoreDeviceSimulator simulator = new CoreDeviceSimulator(DeviceID, DeviceType, 0x50, this);

            simulator.PopulateHeader(0x50, (uint)DeviceID, "TPZ001", 0x0012, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 1);

            // Each simulator is added only if its own InitializeSimulation succeeds; a failure
            // here does not stop the second simulator from being built.
            if (simulator.InitializeSimulation(DeviceID))
            {
                AddSimulation(0x50, simulator);
            }

            // The piezo simulator is keyed at 0x21 and is held through the PiezoSimulator type,
            // whose InitializeSimulation takes travel and voltage.
            PiezoSimulator pSimulator = new TCubePiezoSimulator(DeviceID, DeviceType, 0x21, this);

            pSimulator.PopulateHeader(0x21, (uint)DeviceID, "TPZ001", 0x0012, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 1);

            // Uses maxTravel 750, compared with 1500 in the precision piezo model, and a default
            // maximum voltage of 75.
            if (pSimulator.InitializeSimulation(DeviceID, maxTravel: 750, defaultMaxVoltage: 75))
            {
                AddSimulation(0x21, pSimulator);
            }
            // True only when SimulatorCount equals 2, a count that both adds above are needed to
            // reach.
            return SimulatorCount == 2;
        }
        #endregion
    }
}
