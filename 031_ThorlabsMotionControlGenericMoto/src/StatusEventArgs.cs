using System;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    /// <summary>
    /// Arguments for events that report a motor status.
    /// </summary>
    public class StatusEventArgs : EventArgs
    {
        private StatusBase _status;

        public StatusEventArgs(StatusBase status)
        {
            // The reference is stored, not copied, so later changes to the status object show
            // through this argument.
            _status = status;
        }

        /// <summary>
        /// The reported status.
        /// </summary>
        public StatusBase Status
        {
            get { return _status; }
        }
    }
}
