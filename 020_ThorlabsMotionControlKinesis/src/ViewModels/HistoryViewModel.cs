/*
 * Wraps a history string for data binding: the constructor stores it without raising a
 * notification, while each later assignment through HistoryText stores the new text and raises
 * property-changed so bound views refresh.
 */
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels
{
    public class HistoryViewModel : ObservableObject
    {
        public HistoryViewModel(string historyText)
        {
            _historyText = historyText;
        }

        public string HistoryText
        {
            get { return _historyText; }
            set
            {
                _historyText = value;

                RaisePropertyChanged(() => HistoryText); //<<< when something changes, notify UI that is needs to be refreshed...
            }
        }

        private string _historyText;
    }
}
