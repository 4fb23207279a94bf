namespace Thorlabs.MotionControl.Tools.Common
{
    public enum BackgroundProcessStates
    {
        None,
        Normal,
        Hide,
    }

    /// <summary>
    /// How the program shows that background work is running.
    /// </summary>
    public static class BackgroundProcessing
    {
        public static BackgroundProcessStates DisplayState { get; set; }
    }
}
