/*
 * Turns event numbers into log event identifiers. A category and a code are added together,
 * shifted by EventGroup and written out as text. The nested and sibling static classes hold
 * further event numbers.
 */
namespace Thorlabs.MotionControl.Kinesis
{
    internal class Logging
    {
        public static int EventGroup = 100000;

        public static string EventGroupId(int eventId)
        {
            // The result is a dollar sign followed by the shifted sum. For example, category 5000
            // plus code 1 gives 5001, and adding 100000 gives "$105001".
            return $"${eventId + EventGroup}";
        }

        public static string EventGroupId(EventCategoryId category, EventCode code)
        {
            return EventGroupId((int)category + (int)code);
        }

        public enum EventCategoryId
        {
            CategoryApplicationError = 5000
        }

        public enum EventCode
        {
            EventSequences = 1
        }

        internal static class ViewModels
        {
            public const int Sequencer = 40;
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

    internal static class EventGroupTypes
    {
        public const int SequencerUi = 41;
    }
}
