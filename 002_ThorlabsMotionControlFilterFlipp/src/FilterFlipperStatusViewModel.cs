using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.SimpleMotor;



namespace Thorlabs.MotionControl.FilterFlipperUI.ViewModels
{
    public class FilterFlipperStatusViewModel : MotorStatusViewModel
    {
        #region Constructor
        public FilterFlipperStatusViewModel() : base(new SimpleStatus()) { }
        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the status and refreshes the error state
        /// </summary>
        /// <param name="status">The new status</param>
        /// <returns>The result of the base status update</returns>
        public override bool UpdateStatus(StatusBase status)
        {
            bool result = base.UpdateStatus(status);
            // IsInError is computed from the status and has no setter of its own, so it must be
            // raised explicitly after each update for bindings to refresh.
            RaisePropertyChanged(() => IsInError);
            return result;
        }

        #endregion

        #region Properties
        public override bool IsInError
        {
            get
            {
                return _status.IsError;
            }
        }

        /// <summary>
        /// True if the SW end limit is reached
        /// </summary>
        public bool IsAtSWEndStop
        {
            get
            {
                // This always returns false; no software end stop is reported for this device.
                return false;
            }
        }
       
        #endregion

    }
}
