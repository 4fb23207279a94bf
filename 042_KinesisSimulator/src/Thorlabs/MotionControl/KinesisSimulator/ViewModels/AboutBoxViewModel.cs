using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    /// <summary>
    /// View model of the about box; the view hands it the "aboutProvider" resource it finds.
    /// </summary>
    public class AboutBoxViewModel : ObservableObject
    {
        private object _urlResource;

        public object URLResource
        {
            get { return _urlResource; }
            set
            {
                _urlResource = value;
                RaisePropertyChanged(() => URLResource);
            }
        }
    }
}
