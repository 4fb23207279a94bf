using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    using Thorlabs.MotionControl.PolarizerCLI;
    using Thorlabs.MotionControl.PolarizerUI;
    using Thorlabs.MotionControl.Controls.Model;
    using Thorlabs.MotionControl.DeviceManagerCLI;

    /// <summary>
    /// View model to manage the Polarizer device
    /// </summary>
    public class PolarizerViewModel : DeviceBaseViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PolarizerViewModel" /> class.
        /// </summary>
        public PolarizerViewModel() :
            base(new DeviceModel(new List<int>() { Polarizer.DevicePrefix }, Polarizer.CreatePolarizer), 1, "Polarizer - Unloaded")
        {
        }

        /// <summary>
        /// Creates the user control.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="largeView">if set to <c>true</c> [large view].</param>
        /// <param name="deviceViewModel">The device view model.</param>
        /// <returns>DeviceUserControl.</returns>
        public override DeviceUserControl CreateUserControl(int channel, bool largeView, out IDeviceViewModel deviceViewModel)
        {
            // The channel argument is not used. The panel is built for the whole polarizer device,
            // and only the small or large view is chosen.
            DeviceUserControl control;
            if (!largeView)
            {
                // Device is an "as" cast of the model's device, so it is null when that device is
                // missing or of another type. Both branches pass UseDeviceSettings.
                control = PolarizerUI.CreateSmallView(Device, Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
            }
            else
            {
                control = PolarizerUI.CreateLargeView(Device, Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
            }
            // return the viewmodel back
            deviceViewModel = control.DeviceViewModel;
            return control;
        }

        /// <summary>
        /// Gets the device created.
        /// </summary>
        /// <value>The device.</value>
        public Polarizer Device { get { return _model.Device as Polarizer; } }
    }
}
