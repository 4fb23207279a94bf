/*
 * Entry points for the K-Cube solenoid UI: static builders for the large and small views, and the
 * register and unregister pair used with the device manager. Registration first registers the
 * device layer. It then gives each returned ID code a new UIFactory, the solenoid category and the
 * same image. Unregistering works in reverse: the UI entries for every supported ID are removed
 * before the device layer itself is unregistered, and that ID list is returned.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.KCube.SolenoidCLI;
using Thorlabs.MotionControl.KCube.SolenoidUI.Model;
using Thorlabs.MotionControl.KCube.SolenoidUI.ViewModels;
using Thorlabs.MotionControl.KCube.SolenoidUI.Views;

namespace Thorlabs.MotionControl.KCube.SolenoidUI
{
    /// <summary>
    /// Module the device manager loads by name: registers the device, then a UI factory and image per type.
    /// </summary>
    public class KCubeSolenoidUI
    {
        public static DeviceUserControl CreateLargeView(KCubeSolenoid solenoid, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new KCubeSolenoidModel(solenoid), DisplayTypeEnum.Full);
            // The view model is initialized with the startup settings mode before the view is
            // created around it.
            viewModel.Initialize(startupSettingsMode);
            return new KCubeSolenoidView(viewModel);
        }

        public static DeviceUserControl CreateSmallView(KCubeSolenoid solenoid, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var viewModel = new DisplayViewModel(new KCubeSolenoidModel(solenoid), DisplayTypeEnum.Small);
            viewModel.Initialize(startupSettingsMode);
            return new KCubeSolenoidView(viewModel);
        }

        public static List<int> RegisterDevice()
        {
            var idCodeList = KCubeSolenoid.RegisterDevice();
            // An empty ID list registers no UI and is returned unchanged.
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.Solenoid);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<int> UnregisterDevice()
        {
            var result = KCubeSolenoid.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            KCubeSolenoid.UnregisterDevice();
            return result;
        }
    }
}
