using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    using Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;
    using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI;
    using Thorlabs.MotionControl.Controls.Model;
    using Thorlabs.MotionControl.DeviceManagerCLI;

    /// <summary>
    /// View model to manage the benchtop brushless motor device
    /// </summary>
    public class BenchtopBrushlessViewModel : DeviceBaseViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BenchtopBrushlessViewModel" /> class.
        /// </summary>
        public BenchtopBrushlessViewModel() :
            base(new DeviceModel(new List<int>() { BenchtopBrushlessMotor.DevicePrefix73, BenchtopBrushlessMotor.DevicePrefix103 }, BenchtopBrushlessMotor.CreateBenchtopBrushlessMotor), 3, "Benchtop.Brushless - Unloaded")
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
            // Builds the small or large panel for one channel of the benchtop brushless device. In
            // the default unchecked context the int channel is narrowed to short, so 65537 would
            // become 1.
            DeviceUserControl control;
            if (!largeView)
            {
                // Both branches pass UseDeviceSettings, so the small and large panels start from
                // the same settings option.
                control = BenchtopBrushlessMotorUI.CreateSmallView(Device, (short)channel, Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
            }
            else
            {
                control = BenchtopBrushlessMotorUI.CreateLargeView(Device, (short)channel, Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
            }
            // return the viewmodel back
            deviceViewModel = control.DeviceViewModel;

            // for our external consumers.
            Channel = Device.GetChannel((short)channel);
            return control;
        }

        /// <summary>
        /// Gets the device created.
        /// </summary>
        /// <value>The device.</value>
        public BenchtopBrushlessMotor Device { get { return _model.Device as BenchtopBrushlessMotor; } }
        /// <summary>
        /// Gets the channel created.
        /// </summary>
        /// <value>The channel.</value>
        /// <remarks>This can then be used to interact with the instrument is required.</remarks>
        public BrushlessMotorChannel Channel { get; private set; }
        /// <summary>
        /// Gets the generic brushless motor.
        /// </summary>
        /// <value>The generic brushless motor.</value>
        /// <remarks>This can then be used to interact with the instrument if required.</remarks>
        public Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor.GenericAdvancedMotorCLI GenericBrushlessMotor { get { return Channel; } }

    }
}
