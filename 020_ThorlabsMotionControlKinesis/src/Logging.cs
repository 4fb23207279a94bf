namespace Thorlabs.MotionControl.Kinesis
{
    internal class Logging
    {
        public static int EventGroup = 100000;

        /// <summary>
        /// Prefixes "$" to the offset id, for example 3 gives "$100003".
        /// </summary>
        public static string EventGroupId(int eventId)
        {
            return $"${eventId + EventGroup}";
        }
    }

    /// <summary>
    /// Event numbers of the device list's log entries.
    /// </summary>
    internal static class EventIdGroup
    {
        public const int DeviceManager = 20;
        public const int DevicesCollection = 21;
    }
}
