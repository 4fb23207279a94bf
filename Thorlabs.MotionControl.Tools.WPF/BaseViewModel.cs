namespace Thorlabs.MotionControl.Tools.WPF
{
    /// <summary>
    /// Base of the window and panel view models.
    /// </summary>
    public abstract class BaseViewModel : ObservableObject
    {
    }
}
