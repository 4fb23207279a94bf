using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    /// The device configurations as the UI libraries reach them; they are kept by PrivateInternal's manager.
    /// </summary>
    public class DeviceConfigurationManager
    {
        public static DeviceConfigurationManager Instance { get; } = new DeviceConfigurationManager();

        public string GetDeviceAlias(string deviceName, bool reload)
        {
            return PrivateInternal.Settings.DeviceConfigurationManager.Instance.GetDeviceConfiguration(deviceName)?.DeviceAlias;
        }

        /// <summary>
        /// The configuration in use for the device; throws DeviceSettingsException when it has none.
        /// </summary>
        public DeviceConfiguration GetDeviceConfiguration(string deviceName)
        {
            var configuration = PrivateInternal.Settings.DeviceConfigurationManager.Instance.GetDeviceConfiguration(deviceName);
            if (configuration == null)
            {
                throw new DeviceSettingsException(deviceName, "GetDeviceConfiguration");
            }
            return new DeviceConfiguration(configuration);
        }

        public static void SetSettingsFolder(string settingsFolder)
        {
            PrivateInternal.Settings.DeviceConfigurationManager.SetSettingsFolder(settingsFolder);
        }

        /// <summary>
        /// The configurations by name, of every device in the configuration file, or with allDevices
        /// false of the devices configured in this run.
        /// </summary>
        public Dictionary<string, IDeviceConfiguration> GetEditableDeviceConfigurations(bool allDevices = true)
        {
            var manager = PrivateInternal.Settings.DeviceConfigurationManager.Instance;
            return (allDevices ? manager.GetAllDeviceNames() : manager.GetKnownDeviceNames()).Distinct().ToDictionary(name => name, name => (IDeviceConfiguration)new EditableDeviceConfiguration(name));
        }

        public void SaveDeviceConfiguration()
        {
            PrivateInternal.Settings.DeviceConfigurationManager.Instance.SaveDeviceConfiguration();
        }
    }

    /// <summary>
    /// A device's configuration by name: the one in use when the device has been configured in this
    /// run, otherwise the one stored in the configuration file.
    /// </summary>
    public class EditableDeviceConfiguration : DeviceConfiguration
    {
        public EditableDeviceConfiguration(string name)
        {
            Internal = PrivateInternal.Settings.DeviceConfigurationManager.Instance.GetDeviceConfiguration(name);
            if (Internal == null)
            {
                Internal = new PrivateInternal.Settings.DeviceConfiguration(0);
                Internal.LoadConfiguration(name, PrivateInternal.Settings.GeneralSettings.Instance);
            }
        }
    }

    /// <summary>
    /// Settings made of several devices' settings, reloaded as one under a settings name.
    /// </summary>
    public abstract class CombinedDeviceSettings : IDeviceSettingsBase
    {
        public abstract bool IsUploadedSettings { get; }
        public abstract bool IsDefaultSettings { get; }
        public abstract bool IsCustomSettings { get; }
        public abstract bool IsValidSettings { get; }
        public int InternalVersion { get; set; }

        public abstract bool ReloadSettings(string settingsName);
    }
}
