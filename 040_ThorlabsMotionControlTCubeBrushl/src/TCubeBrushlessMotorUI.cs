/*
 * Registers the TCubeBrushlessMotor with the device manager and builds ready panels for it.
 * RegisterDevice first lets the device layer return its id codes, then pairs each id with a fresh
 * UIFactory, the BrushlessMotor category and the small image. UnregisterDevice drops the UI for
 * every supported id before it unregisters the device layer, and returns that id list.
 * CreateSmallView and CreateLargeView both go through CreateView. CreateView asks a UIFactory for
 * a view model, loads its settings and then asks the same factory for the view, so the panel
 * starts with its settings in place.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.TCube.BrushlessMotorCLI;
using Thorlabs.MotionControl.TCube.BrushlessMotorUI.ViewModels;

namespace Thorlabs.MotionControl.TCube.BrushlessMotorUI
{
    /// <summary>
    /// Entry point the device manager finds by name: registers the device layer, then a UI factory
    /// and an image for each returned id.
    /// </summary>
    public class TCubeBrushlessMotorUI
    {
        /// <summary>
        /// The view model is initialized before the view is built. By default, startup uses file
        /// settings.
        /// </summary>
        public static DeviceUserControl CreateSmallView(TCubeBrushlessMotor tCubeBrushlessMotor, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            return CreateView(DisplayTypeEnum.Small, tCubeBrushlessMotor, startupSettingsMode);
        }

        public static DeviceUserControl CreateLargeView(TCubeBrushlessMotor tCubeBrushlessMotor, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            return CreateView(DisplayTypeEnum.Full, tCubeBrushlessMotor, startupSettingsMode);
        }

        private static DeviceUserControl CreateView(DisplayTypeEnum displayType, TCubeBrushlessMotor tCubeBrushlessMotor, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var factory = new UIFactory();
            // The motor is wrapped in a GenericDeviceHolder, and the holder's entry at index 1
            // goes to the factory. The cast holds because this project's UIFactory.CreateViewModel
            // returns a DisplayViewModel on its only path.
            var viewModel = (DisplayViewModel)factory.CreateViewModel(displayType, new GenericDeviceHolder(tCubeBrushlessMotor)[1]);
            // Must run before the view is built: Initialize throws when no settings load, and then
            // no view is created.
            viewModel.Initialize(startupSettingsMode);
            return factory.CreateView(displayType, viewModel);
        }

        public static List<Int32> RegisterDevice()
        {
            var idCodeList = TCubeBrushlessMotor.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.BrushlessMotor);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<Int32> UnregisterDevice()
        {
            var result = TCubeBrushlessMotor.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            TCubeBrushlessMotor.UnregisterDevice();
            return result;
        }
    }
}
