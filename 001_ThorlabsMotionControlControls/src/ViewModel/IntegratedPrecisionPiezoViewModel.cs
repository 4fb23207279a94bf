using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    using Thorlabs.MotionControl.IntegratedPrecisionPiezoCLI;
    using Thorlabs.MotionControl.IntegratedPrecisionPiezoUI;
    using Thorlabs.MotionControl.Controls.Model;
    using Thorlabs.MotionControl.DeviceManagerCLI;

    /// <summary>
    /// View model to manage the IntegratedPrecisionPiezo device
    /// </summary>
    public class IntegratedPrecisionPiezoViewModel : DeviceBaseViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IntegratedPrecisionPiezoViewModel" /> class.
        /// </summary>
        public IntegratedPrecisionPiezoViewModel() :
            base(new DeviceModel(new List<int>() { IntegratedPrecisionPiezo.DevicePrefix }, IntegratedPrecisionPiezo.CreateIntegratedPrecisionPiezo), 1, "Integrated Precision Piezo - Unloaded")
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
            // The channel argument is not used. The panel is built for the device as a whole,
            // choosing the small or large view only.
            DeviceUserControl control;
            if (!largeView)
            {
                // Device is an "as" cast of the model's device, so it is null when that device is
                // missing or of another type; the view factory receives it unchanged.
                control = IntegratedPrecisionPiezoUI.CreateSmallView(Device, Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
            }
            else
            {
                control = IntegratedPrecisionPiezoUI.CreateLargeView(Device, Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
            }
            // return the viewmodel back
            deviceViewModel = control.DeviceViewModel;
            return control;
        }

        /// <summary>
        /// Gets the device created.
        /// </summary>
        /// <value>The device.</value>
        public IntegratedPrecisionPiezo Device { get { return _model.Device as IntegratedPrecisionPiezo; } }
    }
}
