/*
 * Base for display lines: holds the text each line shows and notifies bindings whenever it is set,
 * even to the same value.
 */
using System.Linq.Expressions;

namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public abstract class EventLogViewModelItem : ObservableObject
    {
        private string _textItem;

        public string TextItem
        {
            get { return _textItem; }
            set
            {
                _textItem = value;
                RaisePropertyChanged(() => TextItem);
            }
        }
    }
}
