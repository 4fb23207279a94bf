namespace Thorlabs.MotionControl.Benchtop.PiezoUI.Model
{
    /// <seealso cref="GenericPiezoUI.Models.GenericPiezoModel" />
    public class BenchtopPiezoModel : GenericPiezoUI.Models.GenericPiezoModel
    {
        /// <summary>
        /// The piezo
        /// </summary>
        private readonly PiezoCLI.BenchtopPiezo _piezo;

        /// <summary>
        /// The channel
        /// </summary>
        private readonly PiezoCLI.PiezoChannel _channel;

        /// <summary>
        /// Initializes a new instance of the <see cref="BenchtopPiezoModel"/> class.
        /// </summary>
        /// <param name="piezo">The piezo.</param>
        /// <param name="channel">The channel.</param>
        public BenchtopPiezoModel(PiezoCLI.BenchtopPiezo piezo, short channel)
        {
            _piezo = piezo;
            // The indexer result is cast with "as", so a channel number the controller does not
            // return as a PiezoChannel leaves Channel null rather than throwing; Device then also
            // yields null.
            _channel = piezo[channel] as PiezoCLI.PiezoChannel;
        }

        /// <summary>
        /// Gets the piezo.
        /// </summary>
        /// <value>The piezo.</value>
        public PiezoCLI.BenchtopPiezo Piezo => _piezo;

        /// <summary>
        /// Gets the channel.
        /// </summary>
        /// <value>The channel.</value>
        public PiezoCLI.PiezoChannel Channel => _channel;

        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <value>The device.</value>
        public override GenericPiezoCLI.Piezo.IGenericPiezo Device => Channel;

        /// <summary>
        /// Gets the controller.
        /// </summary>
        /// <value>The controller.</value>
        public override DeviceManagerCLI.IGenericCoreDeviceCLI Controller => Piezo;

        /// <summary>
        /// Gets the device information.
        /// </summary>
        /// <value>The device information.</value>
        public DeviceManagerCLI.DeviceInfo DeviceInfo { get; private set; }

        /// <summary>
        /// Gets the channel information.
        /// </summary>
        /// <value>The channel information.</value>
        public DeviceManagerCLI.ChannelDeviceInfo ChannelInfo { get; private set; }

        /// <summary>
        /// Fetches the device information.
        /// </summary>
        public override void FetchDeviceInfo()
        {
            // Device-level information is read first; it is the record passed to the serial number
            // check below.
            DeviceInfo = GetDeviceInfo(DeviceManagerUI.Models.GenericDeviceModel.DeviceInfoType.ControllerInfo);
            // The "as" cast leaves ChannelInfo null when the returned record is not a
            // ChannelDeviceInfo.
            ChannelInfo = GetDeviceInfo(DeviceManagerUI.Models.GenericDeviceModel.DeviceInfoType.ChannelInfo) as DeviceManagerCLI.ChannelDeviceInfo;

            // Only the controller-level DeviceInfo is verified, not the channel record.
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        /// <summary>
        /// Gets the settings options.
        /// </summary>
        /// <returns>PiezoSettingsOptions.</returns>
        public override GenericPiezoCLI.Piezo.PiezoSettingsOptions GetSettingsOptions()
        {
            // This is a direct cast, so it throws InvalidCastException if the channel is not a
            // ThorlabsGenericPiezoCLI, and NullReferenceException if Channel is null.
            return ((GenericPiezoCLI.Piezo.ThorlabsGenericPiezoCLI) Channel).SettingsOptions();
        }
    }
}
