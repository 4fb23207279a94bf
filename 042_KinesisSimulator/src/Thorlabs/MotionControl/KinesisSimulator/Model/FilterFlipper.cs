/*
 * Models a filter flipper with a single FilterFlipperSimulator at address 0x50, reached over a
 * pipe-server transport. InitializeCommandHandlers routes jog and EEPROM commands to that
 * simulator and registers its status, IO and jog parameter entries. Jog lets local code drive the
 * same MoveJog call that an incoming jog command reaches, finding the simulator through
 * GetSimulator.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;
using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class FilterFlipper : Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.GenericDeviceType1
    {
        #region PublicProperties
        /// <summary>
        /// Gets the device type identifier.
        /// </summary>
        /// <value>
        /// The device type identifier.
        /// </value>
        public static int DeviceTypeID
        {
            get
            {
                return 37;
            }
        }
        /// <summary>
        /// Gets the name of the device type.
        /// </summary>
        /// <value>
        /// The name of the device type.
        /// </value>
        public static string DeviceTypeName
        {
            get
            {
                return "MFF10X Filter Flipper";
            }
        }
        /// <summary>
        /// Gets the type of the device.
        /// </summary>
        /// <value>
        /// The type of the device.
        /// </value>
        public override int DeviceType
        {
            get
            {
                // Returns the static DeviceTypeID, so the instance and static ids always agree.
                return DeviceTypeID;
            }
        }
        #endregion

        #region ConstructorsInitializers
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterFlipper"/> class.
        /// </summary>
        /// <param name="simulationTypeID"></param>
        /// <param name="deviceID">The device identifier.</param>
        /// <param name="serialNumber">The serial number.</param>
        public FilterFlipper(Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber)
            : base(DeviceConstants.ModelTypes.OTHER, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, 1, 1, null, new TransportInfo(SimulationServer.CommsModeType.PipeServer))
        {
        }

        #endregion

        #region Command Handlers
        /// <summary>
        /// Initializes the command handlers.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            // Base handlers are registered first, then the flipper-specific ones.
            base.InitializeCommandHandlers();

            // Jog passes both the command and its payload bytes to MoveJog, while the EEPROM
            // handler below passes only the command.
            AddAction(DeviceConstants.Commands.MOT_MOVE_JOG, (cmd, destination, bytes) => GetSimulation<FilterFlipperSimulator>(destination).MoveJog(cmd, bytes));
            AddAction(DeviceConstants.Commands.MOT_EEPROMPARAMS, (cmd, destination, bytes) => GetSimulation<FilterFlipperSimulator>(destination).EEPROMParams(cmd));

            // Status bits are registered with Setters.None, so no set command is paired with them.
            AddGetterSetterWithChannel(Getters.MOT_GET_STATUSBITS, Setters.None, Requests.MOT_REQ_STATUSBITS);
            AddGetterSetterWithChannel(Getters.MOT_GET_IOSETTINGS, Setters.MOT_SET_IOSETTINGS, Requests.MOT_REQ_IOSETTINGS);
            AddGetterSetterWithChannel(Getters.MOT_GET_JOGPARAMS, Setters.MOT_SET_JOGPARAMS, Requests.MOT_REQ_JOGPARAMS);
        }
        #endregion

        #region Simulator Initializers

        /// <summary>
        /// Initializes the simulators.
        /// </summary>
        /// <returns></returns>
        protected override bool InitializeSimulators()
        {
            // The simulator is created for 0x50, the same address GetSimulator reads from.
            FilterFlipperSimulator simulator = new FilterFlipperSimulator(DeviceID, DeviceType, 0x50, this);

            simulator.PopulateHeader(0x50, (uint)DeviceID, "MFF101", 0, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 1);

            // This InitializeSimulation overload also takes the device type name.
            if (simulator.InitializeSimulation(DeviceID, DeviceTypeName))
            {
                AddSimulation(0x50, simulator);
            }
            // True only when SimulatorCount equals 1 after the conditional add.
            return SimulatorCount == 1;
        }

        /// <summary>
        /// Returns the FilterFlipperSimulator registered at 0x50.
        /// </summary>
        public FilterFlipperSimulator GetSimulator()
        {
            return GetSimulation<FilterFlipperSimulator>(0x50);
        }

        /// <summary>
        /// Builds a two-byte payload: the first byte is 0x01 and the second is the direction enum
        /// cast to byte.
        /// </summary>
        public void Jog(MoveSimulator.Directions direction)
        {
            var filterFlipperSimulator = GetSimulator();
            // The null-conditional call skips the jog without error when GetSimulator returns
            // null.
            filterFlipperSimulator?.MoveJog(DeviceConstants.Commands.MOT_MOVE_JOG,
                new[] { (byte)0x01, (byte)direction });
        }

        #endregion
    }
}
