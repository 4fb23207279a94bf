/*
 * Connects the TCubeTEC device type to the shared device panel: the constructor gives the base a
 * model that recognises the device prefix and creates devices through TCubeTEC.CreateTCubeTEC, and
 * CreateUserControl wraps the model's current device in a large or small view.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.Controls.Model;
using Thorlabs.MotionControl.TCube.TECCLI;
using Thorlabs.MotionControl.TCube.TECUI;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    /// <summary>
    /// Panel for the TCube TEC, a device with one channel.
    /// </summary>
    public class TCubeTECViewModel : DeviceBaseViewModel
    {
        /// <summary>
        /// The 1 matches the single channel of this device.
        /// </summary>
        public TCubeTECViewModel() : base(new DeviceModel(new List<int> { TCubeTEC.DevicePrefix }, TCubeTEC.CreateTCubeTEC), 1, "TCube.TEC - Unloaded")
        {}

        public override DeviceUserControl CreateUserControl(int channel, bool largeView, out IDeviceViewModel deviceViewModel)
        {
            var view = largeView ? TCubeTECUI.CreateLargeView(Device, DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings) : TCubeTECUI.CreateSmallView(Device, DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings);
            // Both view sizes load device settings from file, and the caller receives the view's
            // own view model through the out parameter.
            deviceViewModel = view.DeviceViewModel;
            return view;
        }

        public TCubeTEC Device
        {
            // Yields null when the model holds no device or a device of another type, because the
            // as cast does not throw.
            get { return _model.Device as TCubeTEC; }
        }
    }
}
