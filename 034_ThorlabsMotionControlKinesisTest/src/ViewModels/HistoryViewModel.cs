/*
 * Holds one history text string for binding. The constructor sets it without notification; later
 * assignments through the property raise a change notification.
 */
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels
{
    public class HistoryViewModel : ObservableObject
    {
        private string _historyText;

        public HistoryViewModel(string historyText)
        {
            _historyText = historyText;
        }

        public string HistoryText
        {
            get
            {
                return _historyText;
            }
            set
            {
                _historyText = value;
                RaisePropertyChanged(() => HistoryText);
            }
        }
    }
}
