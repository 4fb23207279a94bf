using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    using Thorlabs.MotionControl.Benchtop.PiezoCLI.PDXC2;
    using Thorlabs.MotionControl.Benchtop.PiezoUI.PDXC2;
    using Thorlabs.MotionControl.Controls.Model;
    using Thorlabs.MotionControl.DeviceManagerCLI;

    /// <summary>
    /// View model to manage the PDXC2 device
    /// </summary>
    public class PDXC2ViewModel : DeviceBaseViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PDXC2ViewModel" /> class.
        /// </summary>
        public PDXC2ViewModel() :
            base(new DeviceModel(new List<int>() { InertiaStageController.DevicePrefix }, InertiaStageController.CreateInertiaStageController), 1, "PDXC2 Inertial Stage Controller - Unloaded")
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
            // Only the large view is built here. Both largeView and channel are ignored, so every
            // request yields the same panel with UseDeviceSettings.
            DeviceUserControl control = PDXC2UI.CreateLargeView(Device, Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
            // return the viewmodel back
            deviceViewModel = control.DeviceViewModel;
            return control;
        }

        /// <summary>
        /// Gets the device created.
        /// </summary>
        /// <value>The device.</value>
        public InertiaStageController Device { get { return _model.Device as InertiaStageController; } }
    }
}
