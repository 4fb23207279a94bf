using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    using Thorlabs.MotionControl.KCube.BrushlessMotorCLI;
    using Thorlabs.MotionControl.KCube.BrushlessMotorUI;
    using Thorlabs.MotionControl.Controls.Model;
    using Thorlabs.MotionControl.DeviceManagerCLI;

    /// <summary>
    /// View model to manage the KCubeVoiceCoil device
    /// </summary>
    internal class KCubeVoiceCoilViewModel : DeviceBaseViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KCubeVoiceCoilViewModel" /> class.
        /// </summary>
        public KCubeVoiceCoilViewModel() :
            base(new DeviceModel(new List<int>() { KCubeVoiceCoil.DevicePrefix }, KCubeVoiceCoil.CreateKCubeVoiceCoil), 1, "KCube.VoiceCoil - Unloaded")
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
            // The channel argument is not used. The panel comes from the KCube brushless motor UI
            // factory, handed the KCubeVoiceCoil device, which is null if the model's device is of
            // another type.
            DeviceUserControl control = largeView ? KCubeBrushlessMotorUI.CreateLargeView(Device, Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings) :
                                                    KCubeBrushlessMotorUI.CreateSmallView(Device, Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
            // return the viewmodel back
            deviceViewModel = control.DeviceViewModel;
            return control;
        }

        /// <summary>
        /// Gets the device created.
        /// </summary>
        /// <value>The device.</value>
        public KCubeVoiceCoil Device { get { return _model.Device as KCubeVoiceCoil; } }
    }
}
