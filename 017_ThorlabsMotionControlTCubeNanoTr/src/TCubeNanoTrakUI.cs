/*
 * Lets the device manager and host programs use the T-Cube NanoTrak panels. RegisterDevice asks
 * the device layer for its id codes and, for each one, registers a UIFactory under the NanoTrak
 * category along with the image DisplayViewModel.GetImage(false) returns. UnregisterDevice removes
 * the UI entry for each supported id before it unregisters the device layer. The two view builders
 * wrap the device in a TCubeNanoTrakModel and a DisplayViewModel, initialize it, then pass it to a
 * UIFactory that sets the display type and builds the panel.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.TCube.NanoTrakCLI;
using Thorlabs.MotionControl.TCube.NanoTrakUI.Model;
using Thorlabs.MotionControl.TCube.NanoTrakUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;

namespace Thorlabs.MotionControl.TCube.NanoTrakUI
{
    /// <summary>
    /// Module the device manager loads by name: registers the device, then a UI factory and image per type.
    /// </summary>
    public class TCubeNanoTrakUI
    {
        /// <summary>
        /// The view model is initialized before the view is built. By default, startup uses file settings.
        /// </summary>
        public static DeviceUserControl CreateSmallView(TCubeNanoTrak nanoTrak, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var viewModel = new DisplayViewModel(new TCubeNanoTrakModel(nanoTrak), DisplayTypeEnum.Small);
            viewModel.Initialize(startupSettingsMode);
            // A fresh UIFactory works here because CreateSmallView(IDeviceViewModel) only sets
            // DisplayType to Small and wraps this view model; its null result for other view model
            // types cannot occur.
            return new UIFactory().CreateSmallView(viewModel);
        }

        /// <summary>
        /// Follows the same path as CreateSmallView, but with DisplayTypeEnum.Full and the large
        /// TCubeNanoTrakView.
        /// </summary>
        public static DeviceUserControl CreateLargeView(TCubeNanoTrak nanoTrak, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var viewModel = new DisplayViewModel(new TCubeNanoTrakModel(nanoTrak), DisplayTypeEnum.Full);
            viewModel.Initialize(startupSettingsMode);
            return new UIFactory().CreateLargeView(viewModel);
        }

        public static List<int> RegisterDevice()
        {
            var idCodeList = TCubeNanoTrak.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                // Each id gets its own UIFactory instance, and the id list is returned to the
                // caller unchanged.
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.NanoTrak);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<int> UnregisterDevice()
        {
            // The ids come from SupportedDevices, not from a list saved by RegisterDevice, and the
            // same list is returned after the device layer is unregistered.
            var result = TCubeNanoTrak.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            TCubeNanoTrak.UnregisterDevice();
            return result;
        }
    }
}
