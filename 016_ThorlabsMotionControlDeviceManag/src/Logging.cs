/*
 * Offsets event numbers by a group base, so 5 gives "$300005".
 */
namespace Thorlabs.MotionControl.DeviceManagerUI
{
    class Logging
    {
        public static int EventGroup = 300000;

        public static string EventGroupId(int eventId)
        {
            return $"${eventId + EventGroup}";
        }
    }
}
