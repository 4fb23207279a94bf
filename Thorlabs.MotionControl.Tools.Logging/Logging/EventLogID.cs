namespace Thorlabs.MotionControl.Tools.Logging
{
    /// <summary>
    /// The source ID of a log entry: a device serial number, or "$" and an event number.
    /// </summary>
    public struct EventLogID
    {
        private readonly string _id;

        private EventLogID(string id)
        {
            _id = id;
        }

        /// <summary>
        /// Numbers below 10000000 are event numbers and get the "$" prefix; longer ones are serial
        /// numbers, so 1040 gives "$1040" and 83000001 stays "83000001".
        /// </summary>
        public static implicit operator EventLogID(int id)
        {
            return new EventLogID((id < 10000000 ? "$" : "") + id);
        }

        public static implicit operator EventLogID(string id)
        {
            return new EventLogID(id);
        }

        public static implicit operator EventLogID(EventLogger.LogFilterID id)
        {
            return (int)id;
        }

        public override string ToString()
        {
            return _id;
        }
    }
}
