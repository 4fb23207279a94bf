/*
 * Pairs a read-only title with a checked flag that notifies bindings when it changes. ToString
 * returns the title, so a plain list shows the title text.
 */
using System.Linq.Expressions;

namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public class CheckableViewModel : ObservableObject
    {
        private readonly string _title;
        private bool _checked;

        public CheckableViewModel(string title, bool initialState = false)
        {
            _title = title;
            IsChecked = initialState;
        }

        public string Title
        {
            get { return _title; }
        }

        public bool IsChecked
        {
            get { return _checked; }
            set
            {
                // Notifies only on a real change, so setting the same value raises nothing,
                // including the constructor's default false.
                if (_checked != value)
                {
                    _checked = value;
                    RaisePropertyChanged(() => IsChecked);
                }
            }
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
