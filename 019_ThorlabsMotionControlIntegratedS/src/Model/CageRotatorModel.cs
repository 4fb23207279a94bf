using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.IntegratedStepperMotorsCLI;

namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI.Model
{
    /// <summary>
    /// Model for a cage rotator; adds reset-to-defaults on top of the shared stepper model.
    /// </summary>
    public class CageRotatorModel : IntegratedStepperModel, IResetStageToDefaultsHandler
    {
        private readonly CageRotator _cageRotator;

        public CageRotatorModel(CageRotator cageRotator)
            : base(cageRotator)
        {
            _cageRotator = cageRotator;
        }

        public CageRotator CageRotator
        {
            get { return _cageRotator; }
        }

        /// <summary>
        /// Resets the stage to its default settings.
        /// </summary>
        public void ResetStageToDefaults()
        {
            // Device errors are reported through the model rather than thrown to the caller.
            try
            {
                // Only allow re-entrancy if the reset is not currently active.
                if (!ResetStageToDefaultsActive)
                {
                    // Verify that the device has been loaded and is ok to process the command.
                    VerifyDevice(GetCurrentMethod());
                    CageRotator.ResetStageToDefaults();
                    // Set only after the device call returns without throwing; nothing in this
                    // class clears it, so later calls do nothing.
                    ResetStageToDefaultsActive = true;
                }
            }
            catch (DeviceException de)
            {
                ReportDeviceExceptions(de);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the ResetStageToDefaults move is currently active.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if ResetStageToDefaults is active; otherwise, <c>false</c>.
        /// </value>
        public bool ResetStageToDefaultsActive
        {
            get; private set;
        }
    }
}
