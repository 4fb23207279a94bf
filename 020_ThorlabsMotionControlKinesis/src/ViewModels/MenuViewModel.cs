/*
 * Describes one entry of a menu tree for data binding: its text, tool tip, command and command
 * parameter, its enabled, visible and separator flags, and a Children collection of the same type,
 * so any item can hold a submenu of any depth. Each setter stores the value and then raises a
 * property change notification through the ObservableObject base, even when the new value equals
 * the old one.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels
{
    public class MenuViewModel : ObservableObject
    {
        #region Fields

        private bool _requiresParameter;
        private Visibility _visibility;
        private bool _isSeparator;
        private bool _isEnabled;
        private string _menuText;
        private string _toolTip;
        private string _commandParameter;
        private ICommand _command;
        private ObservableCollection<MenuViewModel> _children;

        #endregion // Fields

        #region Construction

        /// <summary>
        /// Sets the defaults a new item starts with: enabled, visible, no parameter required and an
        /// empty child list, so submenu items can be added at once without creating the collection
        /// first; IsSeparator stays false and the text, tool tip, command and parameter stay null.
        /// </summary>
        public MenuViewModel()
        {
            RequiresParameter = false;
            IsEnabled = true;
            Visibility = Visibility.Visible;
            Children = new ObservableCollection<MenuViewModel>();
        }

        #endregion // Construction

        #region Public Member

        public string MenuText
        {
            get { return _menuText; }
            set
            {
                _menuText = value;
                base.RaisePropertyChanged(() => MenuText);
            }
        }

        public string ToolTip
        {
            get { return _toolTip; }
            set
            {
                _toolTip = value;
                base.RaisePropertyChanged(() => ToolTip);
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                base.RaisePropertyChanged(() => IsEnabled);
            }
        }

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                base.RaisePropertyChanged(() => Visibility);
            }
        }

        public bool RequiresParameter
        {
            get { return _requiresParameter; }
            set
            {
                _requiresParameter = value;
                base.RaisePropertyChanged(() => RequiresParameter);
            }
        }

        public bool IsSeparator
        {
            get { return _isSeparator; }
            set
            {
                _isSeparator = value;
                base.RaisePropertyChanged(() => IsSeparator);
            }
        }

        public string CommandParameter
        {
            get { return _commandParameter; }
            set
            {
                _commandParameter = value;
                base.RaisePropertyChanged(() => CommandParameter);
            }
        }

        public ICommand Command
        {
            get { return _command; }
            set
            {
                _command = value;
                base.RaisePropertyChanged(() => Command);
            }
        }

        /// <summary>
        /// Replacing the whole collection raises a change for Children; adding or removing items in
        /// the existing collection is reported by the ObservableCollection itself instead.
        /// </summary>
        public ObservableCollection<MenuViewModel> Children
        {
            get { return _children; }
            set
            {
                _children = value;
                base.RaisePropertyChanged(() => Children);
            }
        }

        #endregion // Public Members
    }
}
