using System.Collections.Generic;
using Thorlabs.MotionControl.Benchtop.StepperMotorCLI;
using Thorlabs.MotionControl.Benchtop.StepperMotorUI.Model;
using Thorlabs.MotionControl.Benchtop.StepperMotorUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI;
using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorUI
{
    /// <summary>
    /// Entry point the device manager finds by name: registers the device layer, then a UI factory
    /// for each returned prefix; also builds a channel's panel for a host application.
    /// </summary>
    public class BenchtopStepperMotorUI
    {
        /// <summary>
        /// The view model is initialized with the chosen settings mode before the view is built.
        /// </summary>
        public static DeviceUserControl CreateLargeView(BenchtopStepperMotor stepperMotor, short channel, DeviceSettingsUseOptionType startupSettingsMode = DeviceSettingsUseOptionType.UseFileSettings)
        {
            return CreateView(DisplayTypeEnum.Full, stepperMotor, channel, startupSettingsMode);
        }

        public static DeviceUserControl CreateSmallView(BenchtopStepperMotor stepperMotor, short channel, DeviceSettingsUseOptionType startupSettingsMode = DeviceSettingsUseOptionType.UseFileSettings)
        {
            return CreateView(DisplayTypeEnum.Small, stepperMotor, channel, startupSettingsMode);
        }

        private static DeviceUserControl CreateView(DisplayTypeEnum displayType, BenchtopStepperMotor stepperMotor, short channel, DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new BenchtopStepperMotorModel(stepperMotor, channel), displayType, channel);
            viewModel.Initialize(startupSettingsMode);
            return new UIFactory().CreateView(displayType, viewModel);
        }

        public static List<int> RegisterDevice()
        {
            var devices = BenchtopStepperMotor.RegisterDevice();
            foreach (var prefix in devices)
            {
                DeviceManager.RegisterUI(prefix, new UIFactory(), DeviceManager.DeviceCatagory.Benchtop);
            }
            return devices;
        }

        public static List<int> UnregisterDevice()
        {
            var devices = BenchtopStepperMotor.SupportedDevices();
            foreach (var prefix in devices)
            {
                DeviceManager.UnregisterUI(prefix);
            }
            BenchtopStepperMotor.UnregisterDevice();
            return devices;
        }
    }
}
