/*
 * Opens the device settings dialog for one device and returns the settings name to use afterwards.
 * DeviceSettingsFactoryFactory creates one such factory for a given window, which is then used as
 * the dialog's owner.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.DeviceManagerUI.Views.Factories
{
    public class DeviceSettingsFactory : IDeviceSettingsFactory
    {
        private readonly Window _control;

        public DeviceSettingsFactory(Window control)
        {
            _control = control;
        }

        #region IDeviceSettingsFactory Members

        /// <summary>
        /// All arguments go unchanged to the new DeviceSettingsViewModel, which holds the name the
        /// user picks.
        /// </summary>
        public string ShowDeviceSettings(string deviceSettingsName, string originalDeviceSettingsName, string baseSettingsID, string serialNo, uint deviceTypeID, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption, DeviceManagerCLI.DeviceSettingsFactory createSettingsFactory)
        {
            //Create the viewmodel
            var viewmodel = new DeviceSettingsViewModel(deviceSettingsName, originalDeviceSettingsName, baseSettingsID, serialNo, deviceTypeID, settingsLoadOption, createSettingsFactory);

            var dlg = new DeviceSettingsView(Window.GetWindow(_control), viewmodel);

            // ShowDialog gives a nullable bool: true or null return the view model's name, so only
            // false returns the name passed in.
            if (dlg.ShowDialog() ?? true)
                return viewmodel.DeviceSettingsName;

            return deviceSettingsName;
        }

        #endregion
    }

    /// <summary>
    /// Lets a view create a settings factory bound to itself, as SettingsView does.
    /// </summary>
    public class DeviceSettingsFactoryFactory : IDeviceSettingsFactoryFactory
    {
        public IDeviceSettingsFactory CreateFactory(Window view)
        {
            return new DeviceSettingsFactory(view);
        }
    }
}
