/*
 * Entry points that the device manager calls for the laser source. Both view builders wrap the
 * controller in a model and a display view model, initialize it with the startup settings mode and
 * return a view. Registration asks the controller type for its ID codes and registers a UI
 * factory, the LaserSource category and an image for each. Unregistration removes the UI for each
 * supported code before unregistering the device type.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.KCube.LaserSourceCLI;
using Thorlabs.MotionControl.KCube.LaserSourceUI.Model;
using Thorlabs.MotionControl.KCube.LaserSourceUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserSourceUI.Views;

namespace Thorlabs.MotionControl.KCube.LaserSourceUI
{
    /// <summary>
    /// Module the device manager loads by name: registers the device, then a UI factory and image per type.
    /// </summary>
    public class KCubeLaserSourceUI
    {
        public static DeviceUserControl CreateLargeView(KCubeLaserSource laserSource, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new KCubeLaserSourceModel(laserSource), DisplayTypeEnum.Full);
            // Initialize runs before the view is constructed, so the view receives a view model
            // that is already set up.
            viewModel.Initialize(startupSettingsMode);
            return new KCubeLaserSourceView(viewModel);
        }

        public static DeviceUserControl CreateSmallView(KCubeLaserSource laserSource, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new KCubeLaserSourceModel(laserSource), DisplayTypeEnum.Small);
            viewModel.Initialize(startupSettingsMode);
            // The small builder returns the same view type as the large one; only the view model's
            // display type differs.
            return new KCubeLaserSourceView(viewModel);
        }

        public static List<int> RegisterDevice()
        {
            var idCodeList = KCubeLaserSource.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                // Each ID code gets its own UIFactory instance and the same image request.
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.LaserSource);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<int> UnregisterDevice()
        {
            // This uses the supported device list, not the registration result, and that list is
            // also returned.
            var result = KCubeLaserSource.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            // The device type is unregistered only after every UI registration has been removed.
            KCubeLaserSource.UnregisterDevice();
            return result;
        }
    }
}
