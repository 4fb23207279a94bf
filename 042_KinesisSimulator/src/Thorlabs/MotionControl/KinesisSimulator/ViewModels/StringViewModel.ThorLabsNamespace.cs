/*
 * Wraps a fixed string with an IsSelected flag that raises PropertyChanged; ToString returns the
 * wrapped text, so controls that display the object show it directly.
 */
namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels
{
    using Thorlabs.MotionControl.Tools.WPF;

    public class StringViewModel:ObservableObject
    {
        private bool _selected;
        private readonly string _content;

        public StringViewModel(string content)
        {
            _content = content;
            IsSelected = false;
        }

        public bool IsSelected
        {
            get { return _selected; }
            set { _selected = value; RaisePropertyChanged(() => IsSelected); }
        }

        public override string ToString()
        {
            return _content;
        }
    }
}
