/*
 * Defines an abstract solenoid device base and a solenoid controller built on it. SolenoidDevice
 * fixes the model type and a pipe-server transport, and makes each subclass expose its
 * SolenoidSimulator through GetSimulator. TCubeSolenoid registers one SolenoidSimulator at address
 * 0x50, routes EEPROM commands to it, and registers the mode, cycle, interlock, state and status
 * entries. The state entry is also given DoOnSet, which asks the simulator found by GetSimulator
 * whether the state changed.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;
using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.GenericDeviceBase;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    /// <summary>
    /// Supplies the constructor arguments shared by solenoid devices. Subclasses pass only their
    /// own type name and must implement GetSimulator.
    /// </summary>
    public abstract class SolenoidDevice : GenericModules.GenericDeviceType1
    {
        #region ContructorsInitializers
        /// <summary>
        /// Initializes a new instance of the <see cref="SolenoidDevice"/> class.
        /// </summary>
        /// <param name="simulationTypeID">The simulation type identifier.</param>
        /// <param name="deviceID">The device identifier.</param>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="deviceTypeName">Name of the device type.</param>
        protected SolenoidDevice(LookupID simulationTypeID, long deviceID, string serialNumber, string deviceTypeName)
            : base(DeviceConstants.ModelTypes.TCUBE, simulationTypeID, deviceTypeName, deviceID, serialNumber, 1, 1, 1, null, new TransportInfo(SimulationServer.CommsModeType.PipeServer))
        {
        }
        #endregion
        
        /// <summary>
        /// Gets the device specific simulator
        /// </summary>
        /// <returns></returns>
        public abstract SolenoidSimulator GetSimulator();
    }

    /// <summary>
    /// Solenoid controller with a single simulation at 0x50.
    /// </summary>
    public class TCubeSolenoid : SolenoidDevice
    {
        #region PublicProperties

        public static int DeviceTypeID
        {
            get
            {
                return 85;
            }
        }

        public static string DeviceTypeName
        {
            get
            {
                return "TSC001 Solenoid Controller";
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

        #region ConstructorsInitializers
        /// <summary>
        /// Initializes a new instance of the <see cref="TCubeSolenoid"/> class.
        /// </summary>
        /// <param name="simulationTypeID">The simulation type identifier.</param>
        /// <param name="deviceID">The device identifier.</param>
        /// <param name="serialNumber">The serial number.</param>
        public TCubeSolenoid(LookupID simulationTypeID, long deviceID, string serialNumber)
            : base(simulationTypeID, deviceID, serialNumber, DeviceTypeName)
        {
        }
        #endregion

        #region Command Handlers

        /// <summary>
        /// Initializes the command handlers.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            // Base handlers are registered first, then the solenoid entries.
            base.InitializeCommandHandlers();

            // EEPROM commands go to the SolenoidSimulator at the message destination; the payload
            // bytes are not used.
            AddAction(DeviceConstants.Commands.MOT_EEPROMPARAMS, (cmd, destination, bytes) => GetSimulation<SolenoidSimulator>(destination).EEPROMParams(cmd));

            // All of these entries are channel-aware; the ones that pass Setters.None (status,
            // trigger and status bits) have no set command paired with them.
            AddGetterSetterWithChannel(Getters.MOT_GET_SOL_OPERATINGMODE, Setters.MOT_SET_SOL_OPERATINGMODE, Requests.MOT_REQ_SOL_OPERATINGMODE);
            AddGetterSetterWithChannel(Getters.MOT_GET_SOL_CYCLEPARAMS, Setters.MOT_SET_SOL_CYCLEPARAMS, Requests.MOT_REQ_SOL_CYCLEPARAMS);
            AddGetterSetterWithChannel(Getters.MOT_GET_SOL_INTERLOCKMODE, Setters.MOT_SET_SOL_INTERLOCKMODE, Requests.MOT_REQ_SOL_INTERLOCKMODE);
            AddGetterSetterWithChannel(Getters.MOT_GET_SOL_STATEBITS, Setters.MOT_SET_SOL_STATEBITS, Requests.MOT_REQ_SOL_STATEBITS);
            AddGetterSetterWithChannel(Getters.MOT_GET_SOL_STATUS, Setters.None, Requests.MOT_REQ_SOL_STATUS);
            // The state entry is the only one given an extra callback, DoOnSet.
            AddGetterSetterWithChannel(Getters.MOT_GET_SOL_STATE, Setters.MOT_SET_SOL_STATE, Requests.MOT_REQ_SOL_STATE, DoOnSet);
            AddGetterSetterWithChannel(Getters.MOT_GET_SOL_TRIGGER, Setters.None, Requests.MOT_REQ_SOL_TRIGGER);
            AddGetterSetterWithChannel(Getters.MOT_GET_STATUSBITS, Setters.None, Requests.MOT_REQ_STATUSBITS);
        }

        #endregion

        #region Simulator Initializers

        /// <summary>
        /// Initializes the simulators.
        /// </summary>
        /// <returns></returns>
        protected override bool InitializeSimulators()
        {
            // The simulator is created for 0x50, the address GetSimulator reads from.
            SolenoidSimulator simulator = new SolenoidSimulator(DeviceID, DeviceType, 0x50, this, 4);

            simulator.PopulateHeader(0x50, (uint)DeviceID, "TSC001", 0, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 1);

            // This InitializeSimulation overload also takes the device type name, and the
            // simulator is registered only on success.
            if (simulator.InitializeSimulation(DeviceID, DeviceTypeName))
            {
                AddSimulation(0x50, simulator);
            }
            // True only when SimulatorCount equals 1 after the conditional add.
            return SimulatorCount == 1;
        }

        /// <summary>
        /// Returns false when no simulator is found at 0x50 or when the getter is anything other
        /// than MOT_GET_SOL_STATE; otherwise returns what StateChanged reports. The destination
        /// argument is not used, so the simulator is always the one at 0x50.
        /// </summary>
        private bool DoOnSet(byte destination, DeviceConstants.Getters getters)
        {
            var simulator = GetSimulator();
            // The && chain stops at the first false term, so StateChanged runs only when a
            // simulator exists and the getter matches.
            return simulator != null && getters == DeviceConstants.Getters.MOT_GET_SOL_STATE &&
                   simulator.StateChanged();
        }

        #endregion
        
        /// <summary>
        /// Gets the type specific simulator
        /// </summary>
        /// <returns></returns>
        public override SolenoidSimulator GetSimulator()
        {
            // Implements the abstract member by reading the simulation registered at 0x50.
            return GetSimulation<SolenoidSimulator>(0x50);
        }
    }
}
