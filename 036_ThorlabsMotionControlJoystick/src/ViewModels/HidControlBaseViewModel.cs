using Thorlabs.MotionControl.Joystick.Model.ActionManager;
using Thorlabs.MotionControl.Joystick.Model.HidInput;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;

namespace Thorlabs.MotionControl.Joystick.ViewModels
{
    /// <summary>
    /// One control of the selected device with the target and action mapped to it. A change made
    /// from the view marks it modified and tells the owner.
    /// </summary>
    internal abstract class HidControlBaseViewModel : ObservableObject
    {
        public const string Disabled = "Disabled";

        protected readonly ViewModelDispatcher_DEPRECATED _wrappedDispatcher = new ViewModelDispatcher_DEPRECATED();
        private readonly IHIDViewModelOwner _owner;
        private readonly HidControlBase _control;
        private string _target = Disabled;
        private string _action = Disabled;
        private bool _isResolved;
        private bool _isModified;

        protected HidControlBaseViewModel(IHIDViewModelOwner owner, HidControlBase control, ControlTypes controlType)
        {
            _owner = owner;
            _control = control;
            ControlType = controlType;
        }

        public ControlTypes ControlType { get; }

        public virtual string Name
        {
            get { return _control.Name; }
        }

        public string Target
        {
            get { return _target; }
            set { SetMapping(value, _action); }
        }

        public string Action
        {
            get { return _action; }
            set { SetMapping(_target, value); }
        }

        /// <summary>True when the mapping names an action that is known to the action manager.</summary>
        public bool IsResolved
        {
            get { return _isResolved; }
            private set
            {
                _isResolved = value;
                RaisePropertyChanged(() => IsResolved);
            }
        }

        public bool IsModified
        {
            get { return _isModified; }
            set
            {
                _isModified = value;
                RaisePropertyChanged(() => IsModified);
            }
        }

        /// <summary>Loads a stored mapping; it leaves the modified flag as it is.</summary>
        public void Initialize(string target, string action, bool targetKnown, bool actionKnown)
        {
            _target = target;
            _action = action;
            IsResolved = targetKnown && actionKnown;
            RaisePropertyChanged(() => Target);
            RaisePropertyChanged(() => Action);
        }

        /// <summary>Clears the mapping; a reset made by the user counts as a modification.</summary>
        public void Reset(bool modified)
        {
            Initialize(Disabled, Disabled, false, false);
            IsModified = modified;
            if (modified)
            {
                _owner.ControlUpdated(this);
            }
        }

        public abstract void Connect();

        public abstract void Disconnect();

        private void SetMapping(string target, string action)
        {
            if (target == _target && action == _action)
            {
                return;
            }
            Initialize(target, action, true, true);
            IsModified = true;
            _owner.ControlUpdated(this);
        }
    }
}
