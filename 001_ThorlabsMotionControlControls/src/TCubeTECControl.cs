using System.Collections.Generic;

namespace Thorlabs.MotionControl.Controls
{
    using Thorlabs.MotionControl.TCube.TECCLI;
    using Thorlabs.MotionControl.Controls.ViewModel;

    /// <summary>
    /// Designer-friendly user control for a Thorlabs.MotionControl.TCube.TECCLI.TCubeTEC.
    /// </summary>
    public partial class TCubeTECControl : System.Windows.Forms.UserControl, IDeviceInterface
    {
        // the view model for the WPF user control we're wrapping here
        private readonly TCubeTECViewModel _viewModel = new TCubeTECViewModel();

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Thorlabs.MotionControl.Controls.TCubeTECControl"/> class.
        /// </summary>
        public TCubeTECControl()
        {
            // InitializeComponent must run first because it creates elementHost1, which receives
            // the WPF view at the end of this constructor.
            this.InitializeComponent();
            // The large panel is the default. Clear LargeView before CreateDevice to get the small
            // one.
            this.LargeView = true;
            // ChannelNumber starts at 1; CreateDevice always passes 1 to the view model rather
            // than reading it.
            this.ChannelNumber = 1;         //One channel by default
            // SerialNumber must be assigned before CreateDevice, which forwards it unchanged.
            this.SerialNumber = null;       //SerialNumber not provided by default
            // The WPF view and this control share one _viewModel instance, so both show the same
            // device state.
            var view = new Thorlabs.MotionControl.Controls.Views.DeviceView { DataContext = _viewModel };
            // The host fills this control, so the WPF view resizes along with it.
            this.elementHost1.Child = view;

        }

        /// <summary>
        /// Gets a list of device type IDs.
        /// </summary>
        /// <returns>These are in descending preference order if multiple are found.</returns>
        public List<int> DeviceTypeIDs { get { return _viewModel.DeviceTypeIDs; } }
        /// <summary>
        /// Gets the channel count for the device type.
        /// </summary>
        public int ChannelCount { get { return _viewModel.ChannelCount; } }
        /// <summary>
        /// Gets the serial number from the hosted WPF control instance.
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// Gets the large view resize that was used to create the view.
        /// </summary>
        public bool LargeView { get; set; }
        /// <summary>
        /// Gets the channel that was used to create the view.
        /// </summary>
        public int ChannelNumber { get; set; }

        /// <summary>
        /// Closes the device
        /// </summary>
        /// <returns><c>true</c> if the device is closed, <c>false</c> otherwise</returns>
        public bool CloseDevice() { return _viewModel.CloseDevice(); }

        /// <summary>
        /// Creates a new device and the requested view and binds it to the host
        /// </summary>
        /// <returns><c>true</c> if created, <c>false</c> otherwise.</returns>
        public bool CreateDevice() { return _viewModel.CreateDevice(SerialNumber, LargeView, 1); }

        /// <summary>
        /// Toggles the control size between large and small view.
        /// </summary>
        /// <returns><c>true</c> if toggled successfully, <c>false</c> if we couldn't get the device information.</returns>
        public bool ToggleSize() { return _viewModel.ToggleSize(); }

        /// <summary>
        /// Returns the device created using the CreateDevice method.
        /// </summary>
        /// <value>The device.</value>
        /// <remarks>You can use this to communicate with the device directly if required</remarks>
        public TCubeTEC Device { get { return _viewModel.Device; } }

        /// <summary>
        /// Gets a value indicating whether the controller is connected.
        /// </summary>
        /// <value><c>true</c> if connected; otherwise, <c>false</c>.</value>
        public bool IsConnected { get { return _viewModel.Device.IsConnected; } }
    }
}
