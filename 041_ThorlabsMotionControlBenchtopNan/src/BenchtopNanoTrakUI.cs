/*
 * Registers the BenchtopNanoTrak with the device manager and builds ready panels for it.
 * RegisterDevice takes the id codes from the device layer and, for each, registers a fresh
 * UIFactory under the NanoTrak category with the small image. UnregisterDevice removes the UI for
 * each supported id before it unregisters the device layer, and returns that list. The two view
 * helpers build the model and view model directly and initialize them before a factory wraps them
 * in a view.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Benchtop.NanoTrakCLI;
using Thorlabs.MotionControl.Benchtop.NanoTrakUI.Model;
using Thorlabs.MotionControl.Benchtop.NanoTrakUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;

namespace Thorlabs.MotionControl.Benchtop.NanoTrakUI
{
    /// <summary>
    /// Module the device manager loads by name: registers the device, then a UI factory and image per type.
    /// </summary>
    public class BenchtopNanoTrakUI
    {
        /// <summary>
        /// The view model is initialized before the view is built. By default, startup uses file settings.
        /// </summary>
        public static DeviceUserControl CreateSmallView(BenchtopNanoTrak nanoTrak, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var viewModel = new DisplayViewModel(new BenchtopNanoTrakModel(nanoTrak), DisplayTypeEnum.Small);
            // Loads settings before any view exists; if Initialize throws, no view is built.
            viewModel.Initialize(startupSettingsMode);
            // The factory keeps this view model and only sets its display type again.
            return new UIFactory().CreateSmallView(viewModel);
        }

        public static DeviceUserControl CreateLargeView(BenchtopNanoTrak nanoTrak, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var viewModel = new DisplayViewModel(new BenchtopNanoTrakModel(nanoTrak), DisplayTypeEnum.Full);
            viewModel.Initialize(startupSettingsMode);
            return new UIFactory().CreateLargeView(viewModel);
        }

        public static List<int> RegisterDevice()
        {
            var idCodeList = BenchtopNanoTrak.RegisterDevice();
            foreach (var idCode in idCodeList)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.NanoTrak);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return idCodeList;
        }

        public static List<int> UnregisterDevice()
        {
            var result = BenchtopNanoTrak.SupportedDevices();
            foreach (var item in result)
            {
                DeviceManager.UnregisterUI(item);
            }
            BenchtopNanoTrak.UnregisterDevice();
            return result;
        }
    }
}
