/*
 * Builds the list of settings a device can start with and picks the one to preselect. Each
 * Initialize overload sets the prompt texts, asks DeviceSettingsManagerExt for details filtered by
 * the device type, FilterOptions and HardwareVersion, then Fill wraps them and chooses a
 * selection. FilterOptions, HardwareVersion and UsesActuators are read during Initialize, so they
 * must be set before it is called. DeviceSettingsActuatorViewModel adds the actuator's picture to
 * one entry.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.Models;

namespace Thorlabs.MotionControl.GenericMotorUI.ViewModels
{
    /// <summary>
    /// Choice of the actuator (stage) whose settings the device starts with.
    /// </summary>
    public class SelectDeviceActuatorViewModel : SelectDeviceSettingsBaseViewModel
    {
        /// <summary>
        /// Name to fall back on when the device's current settings name is not in the list.
        /// </summary>
        private readonly string _defaultName;

        public SelectDeviceActuatorViewModel(DeviceConfiguration settings, string device, string serialNo, string defaultName, DisplayTypeEnum displayType = DisplayTypeEnum.Full)
            : base(settings, device, serialNo)
        {
            _defaultName = defaultName;
            // True by default; a caller can clear it before Initialize to get the wording for
            // devices without actuators.
            UsesActuators = true;
        }

        public DeviceSettingsManagerExt.CustomFilterOptions? FilterOptions { get; set; }

        public int? HardwareVersion { get; set; }

        public bool UsesActuators { get; set; }

        /// <summary>
        /// Lists the settings made for the connected stage; a stage ID of 0 or 1 lists them all.
        /// </summary>
        public void Initialize(int connectedActuator)
        {
            SetTexts();
            _deviceSettingsDetails = DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(_settings.DeviceTypeID, FilterOptions, connectedActuator, HardwareVersion);
            Fill();
        }

        /// <summary>
        /// Lists the settings based on the given name, or all when none is given.
        /// </summary>
        public void Initialize(string basedOn = null)
        {
            SetTexts();
            _deviceSettingsDetails = DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(_settings.DeviceTypeID, FilterOptions, basedOn, HardwareVersion);
            Fill();
        }

        private void SetTexts()
        {
            SelectActuatorText = UsesActuators ? "Select Actuator / Startup Settings" : "Select Startup Settings";
            SelectActuatorMsg = UsesActuators ? "Select the actuator connected to the device" : "Select settings for device";
        }

        private void Fill()
        {
            DeviceSettingsDetailsCollection = new ReadOnlyCollection<DeviceSettingsDetailsViewModel>(_deviceSettingsDetails.Select(item => new DeviceSettingsDetailsViewModel(item)).ToList());
            // Picks the device's current settings name first, then the default name, then the
            // first entry; with an empty list the selection is null. Example: current name missing
            // but default listed gives the default.
            SelectedDeviceSettingsDetails = DeviceSettingsDetailsCollection.FirstOrDefault(item => item.DisplayName == _settings.DeviceSettingsName)
                ?? DeviceSettingsDetailsCollection.FirstOrDefault(item => item.DisplayName == _defaultName)
                ?? DeviceSettingsDetailsCollection.FirstOrDefault();
        }
    }

    /// <summary>
    /// One actuator's settings entry with its picture.
    /// </summary>
    public class DeviceSettingsActuatorViewModel : DeviceSettingsDetailsViewModel
    {
        public DeviceSettingsActuatorViewModel(DeviceSettingsDetails details) : base(details)
        {
        }

        /// <summary>
        /// Null when there are no details; otherwise the picture is looked up by part number on
        /// each read.
        /// </summary>
        public BitmapImage Image => _details == null ? null : ActuatorImageStore.GetActuatorImage(_details.PartNumber);
    }
}
