/*
 * Builds brushless motor panels through the same UIFactory that the device manager uses, and
 * registers or unregisters the device's id codes. Unlike the piezo entry point, unregistering does
 * not remember the ids that were registered. It asks the device layer for its supported ids,
 * removes the UI for each one, then unregisters the device layer once.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.KCube.BrushlessMotorCLI;
using Thorlabs.MotionControl.KCube.BrushlessMotorUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.BrushlessMotorUI
{
    /// <summary>
    /// Entry point the device manager finds by name: registers the device layer, then a UI factory
    /// and an image for each returned id.
    /// </summary>
    public class KCubeBrushlessMotorUI
    {
        /// <summary>
        /// The view model is initialized before the view is built. By default, startup uses file
        /// settings.
        /// </summary>
        public static DeviceUserControl CreateSmallView(KCubeBrushlessMotor kCubeBrushlessMotor, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            return CreateView(DisplayTypeEnum.Small, kCubeBrushlessMotor, startupSettingsMode);
        }

        public static DeviceUserControl CreateLargeView(KCubeBrushlessMotor kCubeBrushlessMotor, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            return CreateView(DisplayTypeEnum.Full, kCubeBrushlessMotor, startupSettingsMode);
        }

        private static DeviceUserControl CreateView(DisplayTypeEnum displayType, KCubeBrushlessMotor kCubeBrushlessMotor, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var factory = new UIFactory();
            // The motor is wrapped in a GenericDeviceHolder so the factory's GenericDevice-based
            // CreateViewModel can be used; the cast throws InvalidCastException if that returns
            // another view model type.
            var viewModel = (DisplayViewModel)factory.CreateViewModel(displayType, new GenericDeviceHolder(kCubeBrushlessMotor)[1]);
            viewModel.Initialize(startupSettingsMode);
            return factory.CreateView(displayType, viewModel);
        }

        public static List<Int32> RegisterDevice()
        {
            var idCodeList = KCubeBrushlessMotor.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.BrushlessMotor);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<Int32> UnregisterDevice()
        {
            // The supported ids are read before the device layer is unregistered, and this same
            // list is what the caller gets back.
            var result = KCubeBrushlessMotor.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            // Called once after the loop, not once per id as in the piezo entry point.
            KCubeBrushlessMotor.UnregisterDevice();
            return result;
        }
    }
}
