using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    using Thorlabs.MotionControl.KCube.LiquidCrystalCLI;
    using Thorlabs.MotionControl.KCube.LiquidCrystalUI;
    using Thorlabs.MotionControl.Controls.Model;
    using Thorlabs.MotionControl.DeviceManagerCLI;

    /// <summary>
    /// View model to manage the KCubeLiquidCrystal device
    /// </summary>
    public class KCubeLiquidCrystalViewModel : DeviceBaseViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KCubeLiquidCrystalViewModel" /> class.
        /// </summary>
        public KCubeLiquidCrystalViewModel() :
            base(new DeviceModel(new List<int>() { KCubeLiquidCrystal.DevicePrefix }, KCubeLiquidCrystal.CreateKCubeLiquidCrystal), 1, "KCube.LiquidCrystal - Unloaded")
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
            // The channel argument is not used. The panel is built for the whole device, and only
            // the small or large view is chosen.
            DeviceUserControl control;
            if (!largeView)
            {
                // Device is an "as" cast of the model's device, so it is null when that device is
                // missing or of another type. The same UseDeviceSettings option is passed in both
                // branches.
                control = KCubeLiquidCrystalUI.CreateSmallView(Device, Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
            }
            else
            {
                control = KCubeLiquidCrystalUI.CreateLargeView(Device, Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
            }
            // return the viewmodel back
            deviceViewModel = control.DeviceViewModel;
            return control;
        }

        /// <summary>
        /// Gets the device created.
        /// </summary>
        /// <value>The device.</value>
        public KCubeLiquidCrystal Device { get { return _model.Device as KCubeLiquidCrystal; } }
    }
}
