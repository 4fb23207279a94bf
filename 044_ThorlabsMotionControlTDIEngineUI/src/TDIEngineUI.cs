/*
 * Builds WPF views for one channel of a TDI engine device and registers or unregisters those
 * devices with the device manager. Each Create method wires a TDIEngineModel into a
 * DisplayViewModel, initializes it with the startup settings mode, and only then constructs the
 * view. RegisterDevice asks the engine library for serial numbers first and then attaches a
 * UIFactory and an image to each one. UnregisterDevice reverses this, removing every UI before
 * unregistering the engine itself.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.TDIEngineCLI;
using Thorlabs.MotionControl.TDIEngineUI.Model;
using Thorlabs.MotionControl.TDIEngineUI.ViewModels;
using Thorlabs.MotionControl.TDIEngineUI.Views;

namespace Thorlabs.MotionControl.TDIEngineUI
{
    public class TDIEngineUI
    {
        public static TDIEngineView CreateLargeView(TDIEngineCLI.TDIEngine brushlessMotor, short channel, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var model = new TDIEngineModel(brushlessMotor, channel);
            var viewModel = new DisplayViewModel(model, DisplayTypeEnum.Full, channel);
            // Initialize runs before the view exists. Unless the caller passes another mode,
            // startup settings come from UseFileSettings.
            viewModel.Initialize(startupSettingsMode);
            return new TDIEngineView(viewModel);
        }

        public static TDIEngineSmallView CreateSmallView(TDIEngineCLI.TDIEngine brushlessMotor, short channel, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var model = new TDIEngineModel(brushlessMotor, channel);
            var viewModel = new DisplayViewModel(model, DisplayTypeEnum.Small, channel);
            viewModel.Initialize(startupSettingsMode);
            return new TDIEngineSmallView(viewModel);
        }

        public static List<int> RegisterDevice()
        {
            // register device with the engine library
            List<int> serialNumbers = TDIEngineCLI.TDIEngine.RegisterDevice();

            // now that the device has been registered with the device manager then associate each discovered device with its ui
            foreach (int serialNumber in serialNumbers)
            {
                // Every returned serial number gets its own UIFactory instance and is filed under
                // the BrushlessMotor category.
                DeviceManager.RegisterUI(serialNumber, new UIFactory(), DeviceManager.DeviceCatagory.BrushlessMotor);

                DeviceManager.RegisterImage(serialNumber, DisplayViewModel.GetImage(false));
            }

            return serialNumbers;
        }

        public static List<int> UnregisterDevice()
        {
            // The serials to remove come from SupportedDevices at call time, not from the list an
            // earlier RegisterDevice returned.
            List<int> serialNumbers = TDIEngineCLI.TDIEngine.SupportedDevices();

            foreach (int number in serialNumbers)
            {
                DeviceManager.UnregisterUI(number);
            }

            // This call comes after the loop, so UIs are removed while the engine still has the
            // devices registered.
            TDIEngineCLI.TDIEngine.UnregisterDevice();

            return serialNumbers;
        }
    }
}
