/*
 * Turns local event ids into logged identifiers by adding a shared group base and prefixing "$";
 * the two static classes hold those local ids.
 */
namespace Thorlabs.MotionControl.Joystick
{
    class Logging
    {
        /// <summary>
        /// Not readonly, so any change here shifts every identifier made afterwards.
        /// </summary>
        public static int EventGroup = 260000;

        public static string EventGroupId(int eventId)
        {
            // For example, SerializeError (1) becomes "$260001".
            return string.Format("${0}", eventId + EventGroup);
        }
    }

    /// <summary>Event ids of the configuration store.</summary>
    static class EventId
    {
        public const int SerializeError = 1;
        public const int DeserializeError = 2;
    }

    /// <summary>Event ids of the device operations.</summary>
    static class OperationId
    {
        public const int OpjsGetCapabilities = 10;
        public const int OpjsGetCapabilitiesWin32Error = 11;
    }
}
