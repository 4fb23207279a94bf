/*
 * Base for sequence step view models, holding an untyped detail object that is set once at
 * construction.
 */
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public abstract class SequenceStepViewModel : ObservableObject
    {
        protected SequenceStepViewModel(object detail)
        {
            Detail = detail;
        }

        public object Detail { get; }
    }
}
