/*
 * Sets up the startup-settings choice for a device. Each constructor loads the settings details
 * for the configuration's device type from DeviceSettingsManagerExt, wraps them for display and
 * preselects one. The first constructor asks for every entry with the All custom filter; the
 * second passes a basedOn name to the query instead. Both preselect the entry whose display name
 * matches the configuration's current DeviceSettingsName, fall back to the first entry, and leave
 * the selection null when the list is empty.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;


namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public class SelectDeviceSettingsViewModel : SelectDeviceSettingsBaseViewModel
    {
        public SelectDeviceSettingsViewModel(DeviceConfiguration settings, string device, string serialNo) : base(settings, device, serialNo)
        {
            SelectActuatorText = "Select Startup Settings";
            SelectActuatorMsg  = "Select settings for device";

            // _settings is inherited and read here after the base constructor has run with the
            // same configuration.
            _deviceSettingsDetails = DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(_settings.DeviceTypeID, DeviceSettingsManagerExt.CustomFilterOptions.All, null, null, true);

            DeviceSettingsDetailsCollection = new ReadOnlyCollection<DeviceSettingsDetailsViewModel>(_deviceSettingsDetails.Select(item => new DeviceSettingsDetailsViewModel(item)).ToList());

            SelectedDeviceSettingsDetails = DeviceSettingsDetailsCollection.FirstOrDefault(item => item.DisplayName == _settings.DeviceSettingsName);

            if (SelectedDeviceSettingsDetails == null && DeviceSettingsDetailsCollection.Count > 0)
            {
                // Reached only when no entry matches the stored name; the Count check keeps First
                // from throwing on an empty list.
                SelectedDeviceSettingsDetails = DeviceSettingsDetailsCollection.First();
            }
        }

        public SelectDeviceSettingsViewModel(DeviceConfiguration settings, string basedOn, string device, string serialNo) : base(settings, device, serialNo)
        {
            SelectActuatorText = "Select Startup Settings";
            SelectActuatorMsg = "Select settings for device";

            _deviceSettingsDetails = DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(_settings.DeviceTypeID, null, basedOn, null, true);

            DeviceSettingsDetailsCollection = new ReadOnlyCollection<DeviceSettingsDetailsViewModel>(_deviceSettingsDetails.Select(item => new DeviceSettingsDetailsViewModel(item)).ToList());

            SelectedDeviceSettingsDetails = DeviceSettingsDetailsCollection.FirstOrDefault(item => item.DisplayName == _settings.DeviceSettingsName);

            if (SelectedDeviceSettingsDetails == null && DeviceSettingsDetailsCollection.Count > 0)
            {
                SelectedDeviceSettingsDetails = DeviceSettingsDetailsCollection.First();
            }
        }
    }
}
