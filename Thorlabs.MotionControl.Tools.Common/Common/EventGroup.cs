namespace Thorlabs.MotionControl.Tools.Common
{
    /// <summary>
    /// Event numbers of the log entries shared by the program's parts.
    /// </summary>
    public static class EventGroup
    {
        public const int Devices = 2000;
        public const int SequenceExecution = 2001;
        public const int SequenceReloading = 2002;
    }
}
