/*
 * Static entry points that connect the inertial motor CLI to the device manager UI. RegisterDevice
 * asks the CLI for its id codes and, for each one, registers a UIFactory under the inertia-motor
 * category along with the view model's image. UnregisterDevice reverses this using the CLI's
 * supported-device list. The two view builders differ only in the display type they give the
 * DisplayViewModel.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.TCube.InertialMotorCLI;
using Thorlabs.MotionControl.TCube.InertialMotorUI.Model;
using Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels;
using Thorlabs.MotionControl.TCube.InertialMotorUI.Views;

namespace Thorlabs.MotionControl.TCube.InertialMotorUI
{
    /// <summary>
    /// Module the device manager loads by name: registers the device, then a UI factory and image per type.
    /// </summary>
    public class TCubeInertialMotorUI
    {
        public static DeviceUserControl CreateLargeView(TCubeInertialMotor inertialMotor, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new TCubeInertialMotorModel(inertialMotor), DisplayTypeEnum.Full);
            // The view model is initialised with the startup settings mode before any view is
            // attached to it; the small builder does the same.
            viewModel.Initialize(startupSettingsMode);
            return new TCubeInertialMotorView(viewModel);
        }

        public static DeviceUserControl CreateSmallView(TCubeInertialMotor inertialMotor, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new TCubeInertialMotorModel(inertialMotor), DisplayTypeEnum.Small);
            viewModel.Initialize(startupSettingsMode);
            return new TCubeInertialMotorView(viewModel);
        }

        public static List<int> RegisterDevice()
        {
            var idCodeList = TCubeInertialMotor.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.InertiaMotor);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<int> UnregisterDevice()
        {
            // UI registrations are removed for every supported device before the CLI unregisters
            // the device itself.
            var result = TCubeInertialMotor.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            TCubeInertialMotor.UnregisterDevice();
            return result;
        }
    }
}
