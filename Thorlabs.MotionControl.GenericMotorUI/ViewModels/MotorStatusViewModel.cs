/*
 * Wraps one motor status for binding: the flag properties read the held status, and UpdateStatus
 * swaps in a new status and raises a change for each flag. The DC and stepper subclasses only
 * start from an empty status of their own type.
 */
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.GenericMotorUI.ViewModels
{
    /// <summary>
    /// Status bits of a motor for display; UpdateStatus copies a new status in and raises every
    /// flag.
    /// </summary>
    public class MotorStatusViewModel : ObservableObject
    {
        protected StatusBase _status;

        public MotorStatusViewModel(StatusBase status)
        {
            _status = status;
        }

        /// <summary>
        /// Returns false when the status is unchanged and nothing was raised.
        /// </summary>
        public virtual bool UpdateStatus(StatusBase status)
        {
            // Only Status and Position are compared, so a new status that matches on both is
            // dropped even if other fields differ. A null status also returns false and keeps the
            // old one.
            if (status == null || status.Status == _status.Status && status.Position == _status.Position)
            {
                return false;
            }
            // The given object itself is held from now on, and every flag reads from it.
            _status = status;
            RaisePropertyChanged(() => IsEnabled);
            RaisePropertyChanged(() => IsInMotion);
            RaisePropertyChanged(() => IsHomed);
            RaisePropertyChanged(() => IsHoming);
            RaisePropertyChanged(() => IsAtForwardHWLimit);
            RaisePropertyChanged(() => IsAtBackwardHWLimit);
            return true;
        }

        public bool IsEnabled => _status.IsEnabled;

        public bool IsInMotion => _status.IsInMotion;

        public bool IsHomed => _status.IsHomed;

        public bool IsHoming => _status.IsHoming;

        public bool IsAtForwardHWLimit => _status.IsAtForwardHWLimit;

        public bool IsAtBackwardHWLimit => _status.IsAtBackwardHWLimit;

        /// <summary>
        /// Always false at this level; subclasses may override it.
        /// </summary>
        public virtual bool IsInError => false;
    }

    public class DCMotorStatusViewModel : MotorStatusViewModel
    {
        public DCMotorStatusViewModel() : base(new DCStatus())
        {
        }
    }

    public class StepperMotorStatusViewModel : MotorStatusViewModel
    {
        public StepperMotorStatusViewModel() : base(new StepperStatus())
        {
        }
    }
}
