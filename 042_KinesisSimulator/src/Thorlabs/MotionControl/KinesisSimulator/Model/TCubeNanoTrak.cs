/*
 * Models the device named by DeviceTypeName, built on GenericNanoTrakDevice with one
 * TCubeNanoTrakSimulator at address 0x50. On top of the base handlers, InitializeCommandHandlers
 * registers input-voltage-limit, loop-bandwidth and loop-sensor entries whose ids come from the
 * piezo and NanoTrak constant enums. InitializeSimulators reports success only when that one
 * simulation is registered.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericNanoTrak;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.GenericDeviceBase;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    /// <summary>
    /// TNA001 NanoTrak
    /// </summary>
    public class TCubeNanoTrak : GenericNanoTrakDevice
    {
        #region ConstructorsInitializers
        /// <summary>
        /// Initializes a new instance of the <see cref="TCubeNanoTrak"/> class.
        /// </summary>
        /// <param name="simulationTypeID"></param>
        /// <param name="deviceID">The device identifier.</param>
        /// <param name="serialNumber">The serial number.</param>
        public TCubeNanoTrak(LookupID simulationTypeID, long deviceID, string serialNumber)
            : base(DeviceConstants.ModelTypes.TCUBE, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, 1, 1)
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
                return 82;
            }
        }

        /// <summary>
        /// The sim model type name
        /// </summary>
        public static string DeviceTypeName
        {
            get
            {
                return "TNA001 NanoTrak";
            }
        }

        /// <summary>
        /// Returns the static DeviceTypeID, so the instance and static ids always agree.
        /// </summary>
        public override int DeviceType
        {
            get
            {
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
            // Base handlers are registered first, then the three extra entries.
            base.InitializeCommandHandlers();

            // Explicit enum casts keep the underlying numeric value, so these PiezoConstants and
            // NanoTrakConstants ids become DeviceConstants Getters, Setters and Requests with the
            // same numbers. These entries use AddGetterSetter, not the channel variant.
            AddGetterSetter((Getters)PiezoConstants.Getters.PZMOT_GETSETINPUTVOLTSLIMIT, (Setters)PiezoConstants.Setters.PZMOT_SETINPUTVOLTSLIMIT, (Requests)PiezoConstants.Requests.PZMOT_REQINPUTVOLTSLIMIT);
            // Loop bandwidth and loop sensor follow the same cast pattern, with NanoTrakConstants
            // ids.
            AddGetterSetter((Getters)NanoTrakConstants.Getters.PZMOT_GETSETLOOPBANDWIDTH, (Setters)NanoTrakConstants.Setters.PZMOT_SETLOOPBANDWIDTH, (Requests)NanoTrakConstants.Requests.PZMOT_REQLOOPBANDWIDTH);
            AddGetterSetter((Getters)NanoTrakConstants.Getters.PZMOT_GETSETLOOPSENSOR, (Setters)NanoTrakConstants.Setters.PZMOT_SETLOOPSENSOR, (Requests)NanoTrakConstants.Requests.PZMOT_REQLOOPSENSOR);
        }

        #endregion

        #region Simulator Initializers
        /// <summary>
        /// Initializes the simulators.
        /// </summary>
        /// <returns></returns>
        protected override bool InitializeSimulators()
        {
            // The simulator is created for address 0x50, the same key it is registered under
            // below.
            TCubeNanoTrakSimulator simulator = new TCubeNanoTrakSimulator(DeviceID, DeviceType, 0x50, this);

            // The last header argument here is 2, where the other single-simulator models in these
            // files pass 1.
            simulator.PopulateHeader(0x50, (uint)DeviceID, "TNA001", 0x0014, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 2);

            // The simulator is added only if InitializeSimulation succeeds.
            if (simulator.InitializeSimulation(DeviceID))
            {
                AddSimulation(0x50, simulator);
            }
            // True only when SimulatorCount equals 1 after the conditional add.
            return SimulatorCount == 1;
        }
        #endregion
    }
}
