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
