/*
 * Static entry point of the T-Cube piezo UI. It builds small or full panels over a
 * DisplayViewModel and registers the UI factory and image for each device prefix. The prefix list
 * it keeps is the one thing shared between RegisterDevice and UnregisterDevice, so unregistering
 * undoes only the last registration.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.TCube.PiezoCLI;
using Thorlabs.MotionControl.TCube.PiezoUI.Model;
using Thorlabs.MotionControl.TCube.PiezoUI.ViewModels;
using Thorlabs.MotionControl.TCube.PiezoUI.Views;

namespace Thorlabs.MotionControl.TCube.PiezoUI
{
    /// <summary>
    /// Entry point of the UI library: builds its panels and registers the device type with the
    /// device manager.
    /// </summary>
    public class TCubePiezoUI
    {
        /// <summary>
        /// Holds the prefixes from the last RegisterDevice so that UnregisterDevice knows which
        /// ones to remove.
        /// </summary>
        private static List<int> _registered = new List<int>();

        public static TCubePiezoSmallView CreateSmallView(TCubePiezo device, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var viewModel = new DisplayViewModel(new TCubePiezoModel(device), DisplayTypeEnum.Small);
            // The view model is initialised with the startup settings mode before the view is
            // built on it. By default it uses file settings.
            viewModel.Initialize(startupSettingsMode);
            return new TCubePiezoSmallView(viewModel);
        }

        public static TCubePiezoView CreateLargeView(TCubePiezo device, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings)
        {
            var viewModel = new DisplayViewModel(new TCubePiezoModel(device), DisplayTypeEnum.Full);
            viewModel.Initialize(startupSettingsMode);
            return new TCubePiezoView(viewModel);
        }

        public static List<int> RegisterDevice()
        {
            // Replaces the stored list rather than adding to it.
            _registered = TCubePiezo.RegisterDevice();
            foreach (var idCode in _registered)
            {
                DeviceManager.RegisterUI(idCode, new UIFactory(), DeviceManager.DeviceCatagory.Piezo);
                // Every prefix gets the same image, from GetImage(false).
                DeviceManager.RegisterImage(idCode, DisplayViewModel.GetImage(false));
            }
            return _registered;
        }

        public static List<int> UnregisterDevice()
        {
            // Returns the prefixes that were registered. The reset below means a second call
            // returns an empty list and does nothing.
            var result = _registered;
            foreach (var idCode in result)
            {
                DeviceManager.UnregisterUI(idCode);
                // Also removes the device registration made by TCubePiezo.RegisterDevice, not only
                // the UI.
                DeviceFactory.UnregisterDevice(idCode);
            }
            _registered = new List<int>();
            return result;
        }
    }
}
