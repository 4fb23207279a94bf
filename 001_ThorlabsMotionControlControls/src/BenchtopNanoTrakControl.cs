using System.Collections.Generic;

namespace Thorlabs.MotionControl.Controls
{
    using Thorlabs.MotionControl.Benchtop.NanoTrakCLI;
    using Thorlabs.MotionControl.Controls.ViewModel;

    /// <summary>
    /// Designer-friendly user control for a Thorlabs.MotionControl.Benchtop.NanoTrakCLI.BenchtopNanoTrak.
    /// </summary>
    public partial class BenchtopNanoTrakControl : System.Windows.Forms.UserControl, IDeviceInterface
    {
        // the view model for the WPF user control we're wrapping here
        private readonly BenchtopNanoTrakViewModel _viewModel = new BenchtopNanoTrakViewModel();

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Thorlabs.MotionControl.Controls.BenchtopNanoTrakControl"/> class.
        /// </summary>
        public BenchtopNanoTrakControl()
        {
            // InitializeComponent must run first because it creates elementHost1, and the last
            // line of this constructor assigns that host's Child.
            this.InitializeComponent();
            // New instances build the large panel unless the caller clears LargeView before
            // calling CreateDevice.
            this.LargeView = true;
            // ChannelNumber starts at 1; CreateDevice passes the literal 1 to the view model
            // rather than reading this value.
            this.ChannelNumber = 1;         //One channel by default
            // The caller must set SerialNumber before CreateDevice; it is passed straight to the
            // view model as it stands.
            this.SerialNumber = null;       //SerialNumber not provided by default
            // The hosted WPF view and this control share the single _viewModel instance, so
            // properties read here and the panel shown inside the host reflect the same device
            // state.
            var view = new Thorlabs.MotionControl.Controls.Views.DeviceView { DataContext = _viewModel };
            // The host is docked to fill this control, so the WPF view resizes with the Windows
            // Forms control.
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
        public BenchtopNanoTrak Device { get { return _viewModel.Device; } }

        /// <summary>
        /// Returns the channel created using the CreateDevice method.
        /// </summary>
        /// <value>The channel.</value>
        /// <remarks>You can use this to communicate with the device directly if required</remarks>
        public BenchtopNanoTrak BenchtopNanoTrak { get { return _viewModel.Channel; } }

        /// <summary>
        /// Returns the created channel that exposes the NanoTrak functionality of the device.
        /// </summary>
        public Thorlabs.MotionControl.GenericNanoTrakCLI.ThorlabsGenericNanoTrakCLI GenericNanoTrak { get { return _viewModel.GenericNanoTrak; } }

        /// <summary>
        /// Gets a value indicating whether the controller is connected.
        /// </summary>
        /// <value><c>true</c> if connected; otherwise, <c>false</c>.</value>
        public bool IsConnected { get { return _viewModel.Device.IsConnected; } }
    }
}
