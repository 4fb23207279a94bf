using System;
using System.Windows.Input;

namespace Thorlabs.MotionControl.Tools.WPF
{
    /// <summary>
    /// A command that runs an action; CanExecute asks the optional predicate and is requeried by WPF.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Hooked only when there is a predicate; without one CanExecute is always true and
            // needs no requery. RequerySuggested keeps handlers only weakly, so the subscriber
            // must hold its own reference.
            add { if (_canExecute != null) CommandManager.RequerySuggested += value; }
            remove { if (_canExecute != null) CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }

    /// <summary>
    /// A command whose action takes the command parameter, converted to T.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public RelayCommand(Action<T> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged
        {
            // Never raised, as CanExecute is always true.
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            if (parameter == null || parameter is T)
            {
                // A null parameter passes default(T), e.g. 0 for int.
                _execute(parameter == null ? default(T) : (T)parameter);
            }
            else
            {
                // Other types are converted with invariant culture, e.g. "1.5" to double reads '.'
                // as the decimal point; a value that can't be converted throws here.
                _execute((T)System.Convert.ChangeType(parameter, typeof(T), System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }
}
