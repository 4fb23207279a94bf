/*
 * Tracks whether a target can be applied: CanApplyTarget is true only while TargetEnabled is true
 * and IsTargetInvalid is false.
 */
using System.Linq.Expressions;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public abstract class SetTargetViewModel : ObservableObject
    {
        private bool _isTargetInvalid;
        private bool _targetEnabled;

        public SetTargetViewModel()
        {
            // Starts enabled, and because the invalid flag defaults to false, CanApplyTarget
            // begins true.
            TargetEnabled = true;
        }

        /// <summary>
        /// Computed rather than stored, so both setters raise its change notification to keep
        /// bindings current.
        /// </summary>
        public bool CanApplyTarget
        {
            get { return _targetEnabled && !_isTargetInvalid; }
        }

        public bool TargetEnabled
        {
            get { return _targetEnabled; }
            set
            {
                _targetEnabled = value;
                RaisePropertyChanged(() => TargetEnabled);
                RaisePropertyChanged(() => CanApplyTarget);
            }
        }

        public bool IsTargetInvalid
        {
            get { return _isTargetInvalid; }
            set
            {
                _isTargetInvalid = value;
                RaisePropertyChanged(() => IsTargetInvalid);
                RaisePropertyChanged(() => CanApplyTarget);
            }
        }
    }
}
