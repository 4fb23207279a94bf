/*
 * Entry points for the laser diode UI: they build full or small device views and register the
 * device type with the DeviceManager or remove it. Each view gets its own TCubeLaserDiodeModel
 * around the device. Its DisplayViewModel is initialized with the startup settings mode before the
 * view is built.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.TCube.LaserDiodeCLI;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.Model;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.Views;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI
{
    /// <summary>
    /// Module the device manager loads by name: registers the device, then a UI factory and image per type.
    /// </summary>
    public class TCubeLaserDiodeUI
    {
        public static DeviceUserControl CreateLargeView(TCubeLaserDiode laserDiode, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new TCubeLaserDiodeModel(laserDiode), DisplayTypeEnum.Full);
            viewModel.Initialize(startupSettingsMode);
            return new TCubeLaserDiodeView(viewModel);
        }

        public static DeviceUserControl CreateSmallView(TCubeLaserDiode laserDiode, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new TCubeLaserDiodeModel(laserDiode), DisplayTypeEnum.Small);
            viewModel.Initialize(startupSettingsMode);
            return new TCubeLaserDiodeView(viewModel);
        }

        public static List<int> RegisterDevice()
        {
            // The ID codes come from the device library; each code gets a new UIFactory in the
            // LaserDiode category and the image returned by GetImage(false).
            var idCodeList = TCubeLaserDiode.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.LaserDiode);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<int> UnregisterDevice()
        {
            // The list is taken before TCubeLaserDiode.UnregisterDevice runs, the UI for each code
            // is removed first, and the same list is returned.
            var result = TCubeLaserDiode.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            TCubeLaserDiode.UnregisterDevice();
            return result;
        }
    }
}
