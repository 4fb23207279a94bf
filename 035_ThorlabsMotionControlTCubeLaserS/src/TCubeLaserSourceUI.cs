using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.TCube.LaserSourceCLI;
using Thorlabs.MotionControl.TCube.LaserSourceUI.Model;
using Thorlabs.MotionControl.TCube.LaserSourceUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserSourceUI.Views;

namespace Thorlabs.MotionControl.TCube.LaserSourceUI
{
    /// <summary>
    /// Module the device manager loads by name: registers the device, then a UI factory and image per type.
    /// </summary>
    public class TCubeLaserSourceUI
    {
        public static DeviceUserControl CreateLargeView(TCubeLaserSource laserSource, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new TCubeLaserSourceModel(laserSource), DisplayTypeEnum.Full);
            viewModel.Initialize(startupSettingsMode);
            return new TCubeLaserSourceView(viewModel);
        }

        public static DeviceUserControl CreateSmallView(TCubeLaserSource laserSource, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new TCubeLaserSourceModel(laserSource), DisplayTypeEnum.Small);
            viewModel.Initialize(startupSettingsMode);
            return new TCubeLaserSourceSmallView(viewModel);
        }

        public static List<int> RegisterDevice()
        {
            var idCodeList = TCubeLaserSource.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.LaserSource);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<int> UnregisterDevice()
        {
            var result = TCubeLaserSource.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            TCubeLaserSource.UnregisterDevice();
            return result;
        }
    }
}
