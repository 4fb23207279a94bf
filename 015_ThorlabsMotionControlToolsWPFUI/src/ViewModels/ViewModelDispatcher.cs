namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    /// <summary>
    /// The name most callers use for <see cref="ViewModelDispatcher_DEPRECATED"/>; construct it on the UI thread.
    /// </summary>
#pragma warning disable CS0618
    public class ViewModelDispatcher : ViewModelDispatcher_DEPRECATED
#pragma warning restore CS0618
    {
        public bool BeginInvokeOnce(string id, System.Action action)
        {
            return BeginInvokeOnce(id, action, null);
        }
    }
}
