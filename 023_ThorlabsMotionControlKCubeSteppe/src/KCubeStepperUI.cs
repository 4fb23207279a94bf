/*
 * Builds K-Cube stepper views from a stage and registers or unregisters it with the device
 * manager. Both public view builders go through a private helper that wraps the stage in a
 * GenericDeviceHolder and takes entry 1. A UIFactory makes the view model from that entry, the
 * helper initializes it, and the same factory then builds the view. Registration does the device
 * layer first and then the UI and image for each id; unregistration runs in the reverse order.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.KCube.StepperMotorCLI;
using Thorlabs.MotionControl.KCube.StepperMotorUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.StepperMotorUI
{
    /// <summary>
    /// Entry point the device manager finds by name: registers the device layer, then a UI factory
    /// and an image for each returned id.
    /// </summary>
    public class KCubeStepperUI
    {
        /// <summary>
        /// The view model is initialized before the view is built. By default, startup uses file
        /// settings.
        /// </summary>
        public static DeviceUserControl CreateSmallView(KCubeStepper kCubeStepper, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            return CreateView(DisplayTypeEnum.Small, kCubeStepper, startupSettingsMode);
        }

        public static DeviceUserControl CreateLargeView(KCubeStepper kCubeStepper, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            return CreateView(DisplayTypeEnum.Full, kCubeStepper, startupSettingsMode);
        }

        private static DeviceUserControl CreateView(DisplayTypeEnum displayType, KCubeStepper kCubeStepper, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var factory = new UIFactory();
            // The cast assumes the factory returns a DisplayViewModel and throws
            // InvalidCastException for any other non-null type.
            var viewModel = (DisplayViewModel)factory.CreateViewModel(displayType, new GenericDeviceHolder(kCubeStepper)[1]);
            // Initialize runs with the chosen startup settings mode before any view is built over
            // the view model.
            viewModel.Initialize(startupSettingsMode);
            return factory.CreateView(displayType, viewModel);
        }

        public static List<Int32> RegisterDevice()
        {
            var idCodeList = KCubeStepper.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                // Each id is filed under the StepperMotor category with its own UIFactory,
                // followed by its image.
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.StepperMotor);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<Int32> UnregisterDevice()
        {
            // The ids come from SupportedDevices, and all UI entries are removed before the device
            // layer is unregistered.
            var result = KCubeStepper.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            KCubeStepper.UnregisterDevice();
            return result;
        }
    }
}
