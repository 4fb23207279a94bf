/*
 * Base for strain gauge devices. It registers the getter, setter and request message handlers they
 * share on top of the base handler table. It also resolves the per-bay simulator that those
 * handlers and the I/O-settings set callback act on.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo
{
    /// <summary>
    /// A base class for all Generic Strain Gauge Devices
    /// </summary>
    public abstract class GenericStrainGaugeDevice : GenericDeviceType1
    {
        #region Initialization

        /// <summary>
        /// Every strain gauge device is created with pipe-server transport. Subclasses choose only
        /// the model, names, ids and the bay and channel counts.
        /// </summary>
        protected GenericStrainGaugeDevice(DeviceConstants.ModelTypes modelType, GenericDeviceBase.LookupID simulationTypeID, string deviceName, long deviceID, string serialNumber, int bays, int channels)
            : base(modelType, simulationTypeID, deviceName, deviceID, serialNumber, bays, channels, 1, null, new TransportInfo(SimulationServer.CommsModeType.PipeServer))
        { }

        protected override void InitializeCommandHandlers()
        {
            // The base handlers are registered first, and the strain-gauge handlers below are
            // added after them.
            base.InitializeCommandHandlers();
            // The reference value is a getter/setter pair with no channel argument. The entries
            // below are channel-addressed.
            AddGetterSetter(DeviceConstants.Getters.PZ_GET_TSG_REFERENCE, DeviceConstants.Setters.PZ_SET_TSG_REFERENCE,
                DeviceConstants.Requests.PZ_REQ_TSG_REFERENCE
            );
            
            // A set of the I/O settings also runs DoOnSet against the addressed bay's simulator.
            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_TSG_IOSETTINGS, DeviceConstants.Setters.PZ_SET_TSG_IOSETTINGS, DeviceConstants.Requests.PZ_REQ_TSG_IOSETTINGS, DoOnSet);
            // Setters.None makes these four read-only. A client can request and get them, but not
            // set them.
            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_MAXTRAVEL, DeviceConstants.Setters.None, DeviceConstants.Requests.PZ_REQ_MAXTRAVEL);
            AddGetterSetterWithChannel(DeviceConstants.Getters.PPC_GET_STATUS_BITS, DeviceConstants.Setters.None, DeviceConstants.Requests.PPC_REQ_STATUS_BITS);
            AddGetterSetterWithChannel(DeviceConstants.Getters.PPC_GET_CLOSEDLOOPSTATUS, DeviceConstants.Setters.None, DeviceConstants.Requests.PPC_REQ_CLOSEDLOOPSTATUS);
            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_TSG_READING, DeviceConstants.Setters.None, DeviceConstants.Requests.PZ_REQ_TSG_READING);

            // Zeroing resolves the bay's simulation as TCubeStrainGaugeSimulator, not the
            // StrainGaugeSimulator returned by GetSimulator.
            AddAction(DeviceConstants.Commands.PZ_SET_ZERO, (cmd, destination, bytes) => GetSimulation<TCubeStrainGaugeSimulator>(destination).SetZero(cmd));
            // Writes to EEPROM parameters are answered as not implemented.
            AddAction(DeviceConstants.Commands.PZ_SET_EEPROMPARAMS, (cmd, destination, bytes) => GetSimulation<SimulatorBase>(destination).CommandNotImplemented(cmd));
        }
        /// <summary>
        /// Returns true only when the getter is the I/O settings and the bay simulator's
        /// SimulateDisplayMode returns true. For any other getter the simulator is never called,
        /// because &amp;&amp; short-circuits. Here b is the bay address.
        /// </summary>
        private bool DoOnSet(byte b, DeviceConstants.Getters getters)
        {
            return getters == DeviceConstants.Getters.PZ_GET_TSG_IOSETTINGS && GetSimulator(b).SimulateDisplayMode();
        }
        #endregion

        #region Helpers
        public StrainGaugeSimulator GetSimulator(byte bayAddress)
        {
            return GetSimulation<StrainGaugeSimulator>(bayAddress);
        }
        #endregion
    }
}
