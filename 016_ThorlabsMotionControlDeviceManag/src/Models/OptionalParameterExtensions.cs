using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI.Models;

namespace Thorlabs.MotionControl.DeviceManagerCLI.OptionalParameters
{
    /// <summary>
    /// Shorter call forms, with optional parameters, of device manager members. They live here, beside
    /// the DeviceManagerUI types two of them extend, because DeviceManagerCLI cannot see those types.
    /// </summary>
    public static class OptionalParameterExtensions
    {
        /// <summary>
        /// Actuator names known for this device type, as DeviceSettingsManagerExt.DeviceSettingsNamesCollection.
        /// </summary>
        public static List<string> DeviceSettingsNamesCollection(this uint deviceTypeID, DeviceSettingsManagerExt.CustomFilterOptions? filter = null, string basedOn = null, int? filterHardwareVersions = null, bool sorted = true)
        {
            return DeviceSettingsManagerExt.DeviceSettingsNamesCollection(deviceTypeID, filter, basedOn, filterHardwareVersions, sorted);
        }

        /// <summary>
        /// The controller's device info.
        /// </summary>
        public static DeviceInfo GetDeviceInfo(this GenericDeviceModel model)
        {
            return model.GetDeviceInfo(GenericDeviceModel.DeviceInfoType.ControllerInfo);
        }

        /// <summary>
        /// Clones the settings based on the default settings, as the other callers of CloneSettings do.
        /// </summary>
        public static bool CloneSettings(this DeviceSettingsManager manager, DeviceSettings sourceSettings, string customName, string serialNo, uint deviceTypeID)
        {
            return manager.CloneSettings(sourceSettings, customName, serialNo, deviceTypeID, "Default");
        }
    }
}
