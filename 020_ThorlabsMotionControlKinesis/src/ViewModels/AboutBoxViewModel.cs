using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels
{
    /// <summary>
    /// View model of the about box, and base of the splash screen's, which fades out through
    /// WindowOpacity.
    /// </summary>
    public class AboutBoxViewModel : ObservableObject
    {
        private double _windowOpacity = 1.0;

        public double WindowOpacity
        {
            get { return _windowOpacity; }
            set
            {
                _windowOpacity = value;
                RaisePropertyChanged(() => WindowOpacity);
            }
        }
    }
}
