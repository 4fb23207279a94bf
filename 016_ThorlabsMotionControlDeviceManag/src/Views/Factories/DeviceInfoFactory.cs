using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.DeviceManagerUI.Views.Factories
{
    /// <summary>
    /// Opens device information dialogs modally over a parent window, given either directly or
    /// found from a hosting user control.
    /// </summary>
    public class DeviceInfoFactory : IDeviceInfoFactory
    {
        private Window _window;
        private readonly UserControl _control;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceInfoFactory" /> class.
        /// </summary>
        /// <param name="control">The control.</param>
        public DeviceInfoFactory(Window control)
        {
            _window = control;
            // Only one of window and control is set; Parent resolves the window from the control
            // on demand.
            _control = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceInfoFactory" /> class.
        /// </summary>
        /// <param name="control">The control.</param>
        public DeviceInfoFactory(UserControl control)
        {
            // The owning window is looked up lazily because a user control may not be in a window
            // yet when this factory is created.
            _control = control;
            _window = null;
        }

        /// <summary>
        /// Gets the parent.
        /// </summary>
        /// <value>
        /// The parent window.
        /// </value>
        Window Parent
        {
            // The first found window is cached; if the control isn't in a window yet, null is
            // returned and the lookup is retried next time.
            get { return _window ?? (_window = Window.GetWindow(_control)); }
        }

        /// <summary>
        /// Shows the device information.
        /// </summary>
        /// <param name="deviceInfo">The device information.</param>
        /// <param name="data">The data.</param>
        public void ShowDeviceInfo(SingleDeviceInfo deviceInfo, DeviceInfoViewModel.DeviceInfoData data)
        {
            var vm = new DeviceInfoViewModel(deviceInfo, data);
            var dlg = new DeviceInfoView(Parent, vm);
            // Each method blocks until the dialog is closed.
            dlg.ShowDialog();
        }

        /// <summary>
        /// Shows the device information.
        /// </summary>
        /// <param name="rackDeviceInfo">The rack device information.</param>
        /// <param name="channelDeviceInfo">The channel device information.</param>
        /// <param name="data">The data.</param>
        public void ShowDeviceInfo(RackDeviceInfo rackDeviceInfo, ChannelDeviceInfo channelDeviceInfo, DeviceInfoViewModel.DeviceInfoData data)
        {
            // A single channel is wrapped in a one-item list so the multi-channel view model
            // constructor can be reused.
            var vm = new DeviceInfoViewModel(rackDeviceInfo, new List<ChannelDeviceInfo> { channelDeviceInfo }, data);
            var dlg = new DeviceInfoView(Parent, vm);
            dlg.ShowDialog();
        }

        /// <summary>
        /// Shows the device information.
        /// </summary>
        /// <param name="rackDeviceInfo">The rack device information.</param>
        /// <param name="channelDeviceInfo">The channel device information.</param>
        /// <param name="data">The data.</param>
        public void ShowDeviceInfo(RackDeviceInfo rackDeviceInfo, List<ChannelDeviceInfo> channelDeviceInfo, DeviceInfoViewModel.MultiDeviceInfoData data)
        {
            var vm = new DeviceInfoViewModel(rackDeviceInfo, channelDeviceInfo, data);
            var dlg = new DeviceInfoView(Parent, vm);
            dlg.ShowDialog();
        }

        /// <summary>
        /// Shows the device information.
        /// </summary>
        /// <param name="rackDeviceInfo">The rack device information.</param>
        /// <param name="data">The data.</param>
        public void ShowDeviceInfo(RackDeviceInfo rackDeviceInfo, DeviceInfoViewModel.DeviceInfoData data)
        {
            var vm = new DeviceInfoViewModel(rackDeviceInfo, data);
            var dlg = new DeviceInfoView(Parent, vm);
            dlg.ShowDialog();
        }
    }
}
