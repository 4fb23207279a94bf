using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericNanoTrak
{
    /// <summary>
    /// A GenericNanoTrakDevice is a <see cref="GenericDeviceType1" /> specifically for NanoTrak devices. This contains the logic to translate
    /// a command message between a prospective SCADA system and the simulations of the NanoTrak device.
    /// </summary>
    /// <seealso cref="GenericDeviceType1" />
    public abstract class GenericNanoTrakDevice : GenericDeviceType1
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GenericNanoTrakDevice"/> class.
        /// </summary>
        /// <param name="modelType">The model type.</param>
        /// <param name="simulationTypeID">The simulation type lookup identifier.</param>
        /// <param name="deviceName">The device name.</param>
        /// <param name="deviceID">The device identifier.</param>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="bays">The bays.</param>
        /// <param name="channels">The channels.</param>
        /// <param name="hardwareVersion">The hardware version.</param>
        protected GenericNanoTrakDevice(DeviceConstants.ModelTypes modelType, LookupID simulationTypeID, string deviceName, long deviceID, string serialNumber, int bays, int channels, int hardwareVersion) : base(modelType, simulationTypeID, deviceName, deviceID, serialNumber, bays, channels, hardwareVersion, null, new TransportInfo(SimulationServer.CommsModeType.PipeServer))
        {
        }

        /// <summary>
        /// Updates the <see cref="ParameterStore"/> data, for the specific getter command with the provided data. This message
        /// is delivered to one Simulation.
        /// </summary>
        /// <typeparam name="T">The type of the data.</typeparam>
        /// <param name="command">The command.</param>
        /// <param name="destination">The destination bay.</param>
        /// <param name="channel">The channel for this message</param>
        /// <param name="data">The data to be updated.</param>
        /// <param name="newData">if set to <c>true</c> [new data].</param>
        /// <returns><c>true</c> if the data was stored.</returns>
        public bool UpdateDataNTChan<T>(DeviceConstants.Getters command, byte destination, short channel, T data, bool newData = false) where T : struct
        {
            // The serialized payload gets the channel appended as a suffix. Serialization that
            // yields nothing means there is nothing to store, so the method returns false without
            // touching the store.
            var bytes = Utilities.SerializeMessage(data);
            if (bytes == null || bytes.Length == 0) return false;
            // A one-byte payload takes a one-byte channel, truncated from the short. Any longer
            // payload takes the full two-byte channel. For example, a 1-byte value on channel 2
            // becomes 2 bytes in total, and a 4-byte value becomes 6.
            if (bytes.Length == 1)
            {
                bytes = Utilities.JoinTo(bytes, Utilities.SerializeMessage((byte)channel));
            }
            else
            {
                bytes = Utilities.JoinTo(bytes, Utilities.SerializeMessage(channel));
            }
            
            // New data is always stored, whatever size was held before. This is how an entry is
            // first created.
            if (newData)
            {
                return StoreParameterWithChannel(command, destination, bytes);
            }
            // An existing entry is only overwritten when the new bytes, channel included, match
            // the stored size exactly. Any other length is rejected and false is returned.
            if (ParameterStore.Size(command, destination) == bytes.Length)
            {
                return StoreParameterWithChannel(command, destination, bytes);
            }
            return false;
        }

        /// <inheritdoc />
        protected override void InitializeCommandHandlers()
        {
            // The base handlers are registered first, and the NanoTrak commands are added after
            // them.
            base.InitializeCommandHandlers();
            // Each action looks up the simulation for the destination bay on every call, so a
            // message is delivered to one bay only.
            AddAction(DeviceConstants.Commands.PZ_SET_NTMODE, (cmd, destination, bytes) => GetSimulation<NanoTrakSimulator>(destination).SetNTMode(bytes));
            AddAction(DeviceConstants.Commands.PZ_MOVE_NTCIRCTOHOME, (cmd, destination, bytes) => GetSimulation<NanoTrakSimulator>(destination).SetCircleHome());
            AddAction(DeviceConstants.Commands.PZ_SET_NTCIRCDIA, (cmd, destination, bytes) => GetSimulation<NanoTrakSimulator>(destination).SetCircleDiameter(bytes));
            AddAction(DeviceConstants.Commands.NT_SET_EEPROMPARAMS, (cmd, destination, bytes) => GetSimulation<NanoTrakSimulator>(destination).EEPROMParams(cmd));
            
            AddAction(DeviceConstants.Commands.PZ_ACK_NTSTATUSUPDATE, (cmd, destination, bytes) => GetSimulation<NanoTrakSimulator>(destination).AckStatus(cmd));

            // Only the threshold, circle parameters and TIA range setters pass DoOnSet, so only
            // these trigger simulation work after a set. The other setters just store their data.
            AddGetterSetter(DeviceConstants.Getters.PZ_GET_NTTRACKTHRESHOLD, DeviceConstants.Setters.PZ_SET_NTTRACKTHRESHOLD, DeviceConstants.Requests.PZ_REQ_NTTRACKTHRESHOLD, DoOnSet);

            AddGetterSetter(DeviceConstants.Getters.PZ_GET_NTCIRCHOMEPOS, DeviceConstants.Setters.PZ_SET_NTCIRCHOMEPOS, DeviceConstants.Requests.PZ_REQ_NTCIRCHOMEPOS);

            AddGetterSetter(DeviceConstants.Getters.PZ_GET_NTCIRCPARAMS, DeviceConstants.Setters.PZ_SET_NTCIRCPARAMS, DeviceConstants.Requests.PZ_REQ_NTCIRCPARAMS, DoOnSet);

            AddGetterSetter(DeviceConstants.Getters.PZ_GET_NTCIRCDIALUT, DeviceConstants.Setters.PZ_SET_NTCIRCDIALUT, DeviceConstants.Requests.PZ_REQ_NTCIRCDIALUT);

            AddGetterSetter(DeviceConstants.Getters.PZ_GET_NTPHASECOMPPARAMS, DeviceConstants.Setters.PZ_SET_NTPHASECOMPPARAMS, DeviceConstants.Requests.PZ_REQ_NTPHASECOMPPARAMS);

            AddGetterSetter(DeviceConstants.Getters.PZ_GET_NTTIARANGEPARAMS, DeviceConstants.Setters.PZ_SET_NTTIARANGEPARAMS, DeviceConstants.Requests.PZ_REQ_NTTIARANGEPARAMS, DoOnSet);

            AddGetterSetter(DeviceConstants.Getters.PZ_GET_NTGAINPARAMS, DeviceConstants.Setters.PZ_SET_NTGAINPARAMS, DeviceConstants.Requests.PZ_REQ_NTGAINPARAMS);

            AddGetterSetter(DeviceConstants.Getters.PZ_GET_NTFEEDBACKSRC, DeviceConstants.Setters.PZ_SET_NTFEEDBACKSRC, DeviceConstants.Requests.PZ_REQ_NTFEEDBACKSRC);

            // Setters.None makes these read-only. Their values are only answered on request or
            // changed by the simulation itself.
            AddGetterSetter(DeviceConstants.Getters.PZ_GET_NTMODE, DeviceConstants.Setters.None, DeviceConstants.Requests.PZ_REQ_NTMODE);

            AddGetterSetter(DeviceConstants.Getters.PZ_GET_NTCIRCCENTREPOS, DeviceConstants.Setters.None, DeviceConstants.Requests.PZ_REQ_NTCIRCCENTREPOS);

            AddGetterSetter(DeviceConstants.Getters.PZ_GET_NTTIAREADING, DeviceConstants.Setters.None, DeviceConstants.Requests.PZ_REQ_NTTIAREADING);

            AddGetterSetter(DeviceConstants.Getters.PZ_GET_NTSTATUSBITS, DeviceConstants.Setters.None, DeviceConstants.Requests.PZ_REQ_NTSTATUSBITS);

            AddGetterSetter(DeviceConstants.Getters.PZ_GET_NTSTATUSUPDATE, DeviceConstants.Setters.None, DeviceConstants.Requests.PZ_REQ_NTSTATUSUPDATE);
        }

        /// <summary>
        /// Callback for the setters registered with DoOnSet. For any getter not handled here it
        /// returns false.
        /// </summary>
        private bool DoOnSet(byte b, DeviceConstants.Getters getters)
        {
            if (getters == DeviceConstants.Getters.PZ_GET_NTTIARANGEPARAMS)
            {
                return GetSimulator(b).SimulateTIARange();
            }
            if (getters == DeviceConstants.Getters.PZ_GET_NTCIRCPARAMS)
            {
                return GetSimulation<NanoTrakSimulator>(b).UpdateCircleDiameter();
            }
            
            // The && means the tracking threshold update runs only when the getter matches.
            return getters == DeviceConstants.Getters.PZ_GET_NTTRACKTHRESHOLD && GetSimulation<NanoTrakSimulator>(b).UpdateTrackingThreshold();
        }

        /// <inheritdoc />
        protected override bool ProcessRequest(DeviceConstants.Getters command, byte destination)
        {
            // Display settings are answered directly from the stored bytes when present. If
            // nothing is stored, the request falls through to the base handling.
            if (command == DeviceConstants.Getters.NT_GET_TNA_DISPSETTINGS)
            {
                var bytes = RetrieveParameter(command, destination);
                if (bytes != null)
                {
                    WriteByteArrayMessage((ushort) command, destination, bytes);
                    return true;
                }
            }
            return base.ProcessRequest(command, destination);
        }

        /// <summary>
        /// Gets the <see cref="NanoTrakSimulator"/> for the specified channel.
        /// </summary>
        /// <param name="bayAddress">The bay address.</param>
        /// <returns>The simulator for the bay.</returns>
        public NanoTrakSimulator GetSimulator(byte bayAddress)
        {
            return GetSimulation<NanoTrakSimulator>(bayAddress);
        }
    }
}
