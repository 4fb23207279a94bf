/*
 * Holds an edited jog step size against a committed baseline and exposes the derived flags a view
 * binds to. SetJogStepSize sets the baseline and copies it into StepSize. Editing StepSize
 * afterwards makes StepSizeModified true. CanApply is true only while the step is modified and
 * IsStepSizeInvalid is false. Each reset also re-runs the overridable SetStepRange.
 */
using Thorlabs.MotionControl.Tools.WPF;


namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels
{
    public class JogParamsViewModel : ObservableObject
    {
        /// <summary>
        /// Committed baseline: StepSize is compared with it and restored to it.
        /// </summary>
        private decimal _currentStepSize;

        private decimal _stepSize;

        private decimal _minStepSize;

        private decimal _maxStepSize;

        private bool _isStepSizeInvalid;

        protected void SetJogStepSize(decimal stepSize)
        {
            // Setting the baseline first means the reset below leaves StepSizeModified false.
            _currentStepSize = stepSize;
            ResetJogParameters();
        }

        protected void Initialize()
        {
            //do nothing
        }

        public void ResetJogParameters()
        {
            StepSize = _currentStepSize;
            RefreshDisplay();
        }

        /// <summary>
        /// set the maximum and minimum allowable jog step sizes for the current control mode
        /// </summary>
        protected virtual void SetStepRange()
        {
            MaxStepSize = 10.0m;
            MinStepSize = 0.01m;
        }

        public void RefreshDisplay()
        {
            // This is a virtual call, so derived classes can choose bounds per mode.
            SetStepRange();

            RaisePropertyChanged(() => StepSizeModified);
            RaisePropertyChanged(() => Modified);
            RaisePropertyChanged(() => CanApply);
        }
        public decimal StepSize
        {
            get { return _stepSize; }
            set
            {
                _stepSize = value;
                RaisePropertyChanged(() => StepSize);
                RaisePropertyChanged(() => StepSizeModified);
                RaisePropertyChanged(() => Modified);
                RaisePropertyChanged(() => CanApply);
            }
        }

        public decimal MinStepSize
        {
            get { return _minStepSize; }
            set
            {
                _minStepSize = value;
                RaisePropertyChanged(() => MinStepSize);
            }
        }

        public decimal MaxStepSize
        {
            get { return _maxStepSize; }
            set
            {
                _maxStepSize = value;
                RaisePropertyChanged(() => MaxStepSize);
            }
        }

        public bool StepSizeModified
        {
            // Example: a baseline of 0.5 and a StepSize of 0.7 give true, and CanApply is then
            // true unless IsStepSizeInvalid is set.
            get { return _stepSize != _currentStepSize; }
        }

        public bool Modified
        {
            get { return StepSizeModified; }
        }

        public bool IsStepSizeInvalid
        {
            get { return _isStepSizeInvalid; }
            set
            {
                _isStepSizeInvalid = value;
                RaisePropertyChanged(() => IsStepSizeInvalid);
                // CanApply reads this flag through IsChangeValid, so it must be notified again
                // here.
                RaisePropertyChanged(() => Modified);
                RaisePropertyChanged(() => CanApply);
            }
        }

        public bool IsChangeValid
        {
            get
            {
                return IsStepSizeInvalid == false;
            }
        }

        public bool CanApply
        {
            get{ return (Modified && IsChangeValid);}
        }
    }
}
