/*
 * Builds the small and full piezo panels, each around a fresh model and view model, and registers
 * or unregisters the device's id codes with the device manager. The id codes from the device
 * layer's registration are kept in a static list. UnregisterDevice only undoes the ids from the
 * last RegisterDevice call, and a second unregister, or one made before any register, loops over
 * an empty list and does nothing.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.KCube.PiezoCLI;
using Thorlabs.MotionControl.KCube.PiezoUI.Model;
using Thorlabs.MotionControl.KCube.PiezoUI.ViewModels;
using Thorlabs.MotionControl.KCube.PiezoUI.Views;

namespace Thorlabs.MotionControl.KCube.PiezoUI
{
    /// <summary>
    /// Entry point of the UI library: builds its panels and registers the device type with the
    /// device manager.
    /// </summary>
    public class KCubePiezoUI
    {
        /// <summary>
        /// Holds the ids from the last RegisterDevice call; a later call replaces the list instead
        /// of merging into it, and UnregisterDevice empties it.
        /// </summary>
        private static List<int> _registered = new List<int>();

        public static KCubePiezoSmallView CreateSmallView(KCubePiezo device, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var viewModel = new DisplayViewModel(new KCubePiezoModel(device), DisplayTypeEnum.Small);
            // The view model is initialized with the chosen startup mode before the view wraps it.
            viewModel.Initialize(startupSettingsMode);
            return new KCubePiezoSmallView(viewModel);
        }

        public static KCubePiezoView CreateLargeView(KCubePiezo device, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var viewModel = new DisplayViewModel(new KCubePiezoModel(device), DisplayTypeEnum.Full);
            viewModel.Initialize(startupSettingsMode);
            return new KCubePiezoView(viewModel);
        }

        public static List<int> RegisterDevice()
        {
            _registered = KCubePiezo.RegisterDevice();
            foreach (var idCode in _registered)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.Piezo);
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return _registered;
        }

        public static List<int> UnregisterDevice()
        {
            // The old list is returned and a new one is assigned instead of clearing it, so the
            // caller keeps an intact list of the ids just removed.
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
