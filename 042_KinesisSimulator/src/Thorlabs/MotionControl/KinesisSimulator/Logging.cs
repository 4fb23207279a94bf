/*
 * Holds an event group base and formats event ids offset from it.
 */
namespace Thorlabs.MotionControl.KinesisSimulator
{
    /// <summary>
    /// Logging configuration
    /// </summary>
    class Logging
    {
        /*
         * Event Log
         */
        public static int EventGroup = 100000;

        /// <summary>
        /// With the default base, eventId 5 yields "$100005".
        /// </summary>
        public static string EventGroupId(int eventId) { return string.Format("${0}", EventGroup + eventId); }
    }

}
