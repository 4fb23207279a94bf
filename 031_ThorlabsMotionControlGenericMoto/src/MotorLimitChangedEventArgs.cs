using System;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    /// <summary>
    /// Arguments for events that report a change of the motor limits.
    /// </summary>
    public class MotorLimitChangedEventArgs : EventArgs
    {
        private LimitsData _limitsData;

        public MotorLimitChangedEventArgs(LimitsData limitsData)
        {
            // The reference is stored as given, and null is accepted.
            _limitsData = limitsData;
        }

        /// <summary>
        /// The new limits data.
        /// </summary>
        public LimitsData Data
        {
            get { return _limitsData; }
        }
    }
}
