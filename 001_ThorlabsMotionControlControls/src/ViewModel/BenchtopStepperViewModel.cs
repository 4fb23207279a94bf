/*
 * Connects a benchtop stepper motor controller to the shared device view model. Either of two
 * prefixes leads DeviceModel to CreateBenchtopStepperMotor. CreateUserControl builds a view for
 * one channel and stores that channel, and GenericStepperMotor hands it out as a
 * GenericAdvancedMotorCLI. Both channel properties read null until a control has been created.
 */
using Thorlabs.MotionControl.DeviceManagerUI;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    public class BenchtopStepperViewModel : DeviceBaseViewModel
    {
        /// <summary>
        /// The base receives 3 alongside the two prefixes and the unloaded label.
        /// </summary>
        public BenchtopStepperViewModel() : base(new Model.DeviceModel(new System.Collections.Generic.List<int> { Thorlabs.MotionControl.Benchtop.StepperMotorCLI.BenchtopStepperMotorCLI.DevicePrefix40,
            Thorlabs.MotionControl.Benchtop.StepperMotorCLI.BenchtopStepperMotorCLI.DevicePrefix70 }, Thorlabs.MotionControl.Benchtop.StepperMotorCLI.BenchtopStepperMotor.CreateBenchtopStepperMotor), 3, "Benchtop.Stepper - Unloaded")
        {
            
        }

        public Thorlabs.MotionControl.Benchtop.StepperMotorCLI.BenchtopStepperMotor Device
        {
            // The as cast returns null when no device is loaded or the model holds another type.
            get { return _model.Device as Thorlabs.MotionControl.Benchtop.StepperMotorCLI.BenchtopStepperMotor; }
        }

        public Thorlabs.MotionControl.Benchtop.StepperMotorCLI.StepperMotorChannel Channel
        {
            get;
            private set;
        }

        public Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor.GenericAdvancedMotorCLI GenericStepperMotor
        {
            get { return Channel; }
        }

        public override DeviceUserControl CreateUserControl(int channel, bool largeView, out Thorlabs.MotionControl.DeviceManagerUI.IDeviceViewModel deviceViewModel)
        {
            // The channel int is cast to short for both the view factory and GetChannel, so both
            // receive the same truncated value.
            var retVal = largeView ? Benchtop.StepperMotorUI.BenchtopStepperMotorUI.CreateLargeView(Device, (short)channel, DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings) : Benchtop.StepperMotorUI.BenchtopStepperMotorUI.CreateSmallView(Device, (short)channel, DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings);
            deviceViewModel = retVal.DeviceViewModel;
            Channel = Device.GetChannel((short)channel);
            return retVal;
        }
    }
}
