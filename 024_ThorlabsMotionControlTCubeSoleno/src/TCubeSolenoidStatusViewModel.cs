using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.SimpleMotor;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.TCube.SolenoidUI.ViewModels
{
    /// <summary>
    /// Display the current Status for a TCube Solenoid
    /// </summary>
    public class TCubeSolenoidStatusViewModel : MotorStatusViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TCubeSolenoidStatusViewModel"/> class.
        /// </summary>
        public TCubeSolenoidStatusViewModel()
            : base(new SimpleStatus())
        {

        }

        #region Public Methods

        /// <summary>
        /// Updates the Status
        /// </summary>
        /// <param name="status">The status.</param>
        public override bool UpdateStatus(StatusBase status)
        {
            // The base update runs first so that _status already holds the new values when
            // IsInError is re-read; reversing the order would refresh the error indicator from the
            // previous status.
            var result = base.UpdateStatus(status);
            // IsInError is overridden to read _status.IsError, so the base update does not
            // announce it; raising the change here makes bindings re-read it after every status
            // update.
            RaisePropertyChanged(() => IsInError);
            return result;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether this instance is in error.
        /// </summary>
        /// <value><c>true</c> to indicate that an error has occurred and the Stage is in error mode; otherwise, <c>false</c>.</value>
        public override bool IsInError => _status.IsError;

        /// <summary>
        /// Gets a value indicating whether [this instance is at sw end stop].
        /// </summary>
        /// <value><c>true</c> to indicate that the position is at one of the encoder end stops; otherwise, <c>false</c>.</value>
        public bool IsAtSWEndStop => false;

        #endregion
    }
}
