namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    /// Wait for settings to load and status polling period, in ms, as the device panels use them.
    /// </summary>
    public static class DeviceSettingsDefaults
    {
        public const int LoadSettingsTimeout = 5000;
        public const int DefaultPollingTime = 250;
    }
}
