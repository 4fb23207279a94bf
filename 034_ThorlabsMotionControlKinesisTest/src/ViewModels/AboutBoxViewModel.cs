using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels
{
    /// <summary>
    /// Has no members; it serves only as the about box data context.
    /// </summary>
    public class AboutBoxViewModel : ObservableObject
    {
    }
}
