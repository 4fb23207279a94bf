/*
 * Public entry points for the K-Cube DC servo UI: builders for the small and large views, and the
 * register and unregister pair used with the device manager. Both builders go through one private
 * CreateView that uses a UIFactory, so views made here and views made from the registered factory
 * come from the same factory code. Registration adds a new factory and the same image for each ID
 * the device layer returns. Unregistering removes the UI for every supported ID before it
 * unregisters the device layer.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.KCube.DCServoCLI;
using Thorlabs.MotionControl.KCube.DCServoUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.DCServoUI
{
    /// <summary>
    /// Entry point the device manager finds by name: registers the device layer, then a UI factory
    /// and an image for each returned id.
    /// </summary>
    public class KCubeDCServoUI
    {
        /// <summary>
        /// The view model is initialized before the view is built. By default, startup uses file
        /// settings.
        /// </summary>
        public static DeviceUserControl CreateSmallView(KCubeDCServo kCubeDCServo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            return CreateView(DisplayTypeEnum.Small, kCubeDCServo, startupSettingsMode);
        }

        public static DeviceUserControl CreateLargeView(KCubeDCServo kCubeDCServo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            return CreateView(DisplayTypeEnum.Full, kCubeDCServo, startupSettingsMode);
        }

        private static DeviceUserControl CreateView(DisplayTypeEnum displayType, KCubeDCServo kCubeDCServo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            var factory = new UIFactory();
            // The servo is wrapped in a GenericDeviceHolder, and its entry at index 1 goes to the
            // factory. The result is cast so that Initialize can run on it before any view exists.
            var viewModel = (DisplayViewModel)factory.CreateViewModel(displayType, new GenericDeviceHolder(kCubeDCServo)[1]);
            viewModel.Initialize(startupSettingsMode);
            return factory.CreateView(displayType, viewModel);
        }

        public static List<Int32> RegisterDevice()
        {
            var idCodeList = KCubeDCServo.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                // Each ID gets its own UIFactory instance under the DC servo category.
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.DCServo);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<Int32> UnregisterDevice()
        {
            var result = KCubeDCServo.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            KCubeDCServo.UnregisterDevice();
            // Returns the IDs read before unregistering, so the caller learns which ones were
            // removed.
            return result;
        }
    }
}
