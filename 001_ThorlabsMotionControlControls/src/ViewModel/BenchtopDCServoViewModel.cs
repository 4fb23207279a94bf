using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    using Thorlabs.MotionControl.Benchtop.DCServoCLI;
    using Thorlabs.MotionControl.Benchtop.DCServoUI;
    using Thorlabs.MotionControl.Controls.Model;
    using Thorlabs.MotionControl.DeviceManagerCLI;

    /// <summary>
    /// View model to manage the benchtop DC Servo motor device
    /// </summary>
    public class BenchtopDCServoViewModel : DeviceBaseViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BenchtopDCServoViewModel" /> class.
        /// </summary>
        public BenchtopDCServoViewModel() :
            base(new DeviceModel(new List<int>() { BenchtopDCServo.DevicePrefix43, BenchtopDCServo.DevicePrefix79, BenchtopDCServo.DevicePrefix101, BenchtopDCServo.DevicePrefix105 }, BenchtopDCServo.CreateBenchtopDCServo), 3, "Benchtop.DCServo - Unloaded")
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
            // Builds the small or large panel for one channel of the benchtop DC servo. In the
            // default unchecked context the int channel is narrowed to short, so 65537 would
            // become 1.
            DeviceUserControl control;
            if (!largeView)
            {
                // Both branches pass UseDeviceSettings, so the small and large panels start from
                // the same settings option.
                control = BenchtopDCServoUI.CreateSmallView(Device, (short)channel, Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
            }
            else
            {
                control = BenchtopDCServoUI.CreateLargeView(Device, (short)channel, Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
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
        public BenchtopDCServo Device { get { return _model.Device as BenchtopDCServo; } }
        /// <summary>
        /// Gets the channel created.
        /// </summary>
        /// <value>The channel.</value>
        /// <remarks>This can then be used to interact with the instrument is required.</remarks>
        public DCServoChannel Channel { get; private set; }
        /// <summary>
        /// Gets the generic DC servo motor.
        /// </summary>
        /// <value>The generic DC servo motor.</value>
        /// <remarks>This can then be used to interact with the instrument if required.</remarks>
        public Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor.GenericAdvancedMotorCLI GenericDCServoMotor { get { return Channel; } }

    }
}
