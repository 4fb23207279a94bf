using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.PolarizerCLI;
using Thorlabs.MotionControl.PolarizerUI.Model;
using Thorlabs.MotionControl.PolarizerUI.ViewModels;
using Thorlabs.MotionControl.PolarizerUI.Views;

namespace Thorlabs.MotionControl.PolarizerUI
{
    /// <summary>
    /// Entry point the device manager finds by name: registers the device layer, then a UI factory
    /// and an image for each returned id.
    /// </summary>
    public class PolarizerUI
    {
        public static DeviceUserControl CreateLargeView(Polarizer polarizer, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new PolarizerModel(polarizer), DisplayTypeEnum.Full);
            viewModel.Initialize(startupSettingsMode);
            return new PolarizerView(viewModel);
        }

        public static DeviceUserControl CreateSmallView(Polarizer polarizer, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new PolarizerModel(polarizer), DisplayTypeEnum.Small);
            viewModel.Initialize(startupSettingsMode);
            return new PolarizerView(viewModel);
        }

        /// <summary>
        /// The paddle count is not known before a device opens, so the three-paddle image is registered.
        /// </summary>
        public static List<Int32> RegisterDevice()
        {
            var idCodeList = Polarizer.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.Polarizer);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false, 3));
            }
            return idCodeList;
        }

        public static List<Int32> UnregisterDevice()
        {
            var result = Polarizer.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            Polarizer.UnregisterDevice();
            return result;
        }
    }
}
