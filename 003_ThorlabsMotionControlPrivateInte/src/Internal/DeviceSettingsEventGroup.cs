/*
 * Event group ids for logging settings reads and writes, each built once from its number by
 * Logging.EventGroupId when the class is first used.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Internal
{
    internal static class DeviceSettingsEventGroup
    {
        public static readonly string ReadDeviceSettings = Logging.EventGroupId(1073);
        public static readonly string ReadChannelSettings = Logging.EventGroupId(1075);
        public static readonly string WriteChannelSettings = Logging.EventGroupId(1076);
        public static readonly string ReadSettingsArrayError = Logging.EventGroupId(1077);
        public static readonly string ReadManagerSettings = Logging.EventGroupId(1078);
    }
}
