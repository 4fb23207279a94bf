/*
 * Static entry points for the integrated precision piezo UI. They build small or full display
 * panels directly for a device, and they register or unregister the device type's id codes with
 * the device manager. The id codes returned by the device layer's registration are kept in a
 * static list, and UnregisterDevice walks that same list. If RegisterDevice has not run,
 * UnregisterDevice touches nothing and returns an empty list.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoCLI;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.Model;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.Views;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI
{
    /// <summary>
    /// Entry point of the UI library: builds its panels and registers the device type with the
    /// device manager.
    /// </summary>
    public class IntegratedPrecisionPiezoUI
    {
        /// <summary>
        /// Shared by RegisterDevice and UnregisterDevice; each register replaces it rather than
        /// adding to it.
        /// </summary>
        private static List<int> _registered = new List<int>();

        public static IntegratedPrecisionPiezoSmallView CreateSmallView(IntegratedPrecisionPiezo device, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var viewModel = new DisplayViewModel(new IntegratedPrecisionPiezoModel(device), DisplayTypeEnum.Small);
            // The view model is initialized with the startup settings mode before the view is
            // built; the default mode uses file settings.
            viewModel.Initialize(startupSettingsMode);
            return new IntegratedPrecisionPiezoSmallView(viewModel);
        }

        public static IntegratedPrecisionPiezoView CreateLargeView(IntegratedPrecisionPiezo device, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var viewModel = new DisplayViewModel(new IntegratedPrecisionPiezoModel(device), DisplayTypeEnum.Full);
            viewModel.Initialize(startupSettingsMode);
            return new IntegratedPrecisionPiezoView(viewModel);
        }

        public static List<int> RegisterDevice()
        {
            // Registering again replaces the list, so a later unregister covers only the latest
            // set of id codes.
            _registered = IntegratedPrecisionPiezo.RegisterDevice();
            foreach (var idCode in _registered)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.Piezo);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return _registered;
        }

        public static List<int> UnregisterDevice()
        {
            // The current list goes back to the caller while the field is reset to a new empty
            // list, so a second call in a row returns an empty list.
            var result = _registered;
            foreach (var idCode in result)
            {
                DeviceManager.UnregisterUI(idCode);
                DeviceFactory.UnregisterDevice(idCode);
            }
            _registered = new List<int>();
            return result;
        }
    }
}
