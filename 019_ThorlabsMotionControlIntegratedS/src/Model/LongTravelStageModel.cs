/*
 * Specializes the integrated stepper model for a long travel stage. The stage goes to the base
 * model and is also kept typed for access through LTS.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.IntegratedStepperMotorsCLI;

namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI.Model
{
    public class LongTravelStageModel : IntegratedStepperModel
    {
        private readonly LongTravelStage _lts;

        public LongTravelStageModel(LongTravelStage lts)
            : base(lts)
        {
            _lts = lts;
        }

        public LongTravelStage LTS
        {
            get { return _lts; }
        }       
    }
}
