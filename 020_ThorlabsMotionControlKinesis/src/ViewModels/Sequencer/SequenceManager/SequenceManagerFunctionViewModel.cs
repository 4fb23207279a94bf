/*
 * Abstract base for the sequence manager's operation panels. Each subclass keeps a display name,
 * shares one SequenceManagerSequenceInfoViewModel that holds the selections it acts on, and
 * implements UpdateText to rebuild its prompt text and enabled flag from that shared state.
 */
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.SequenceManager
{
    public abstract class SequenceManagerFunctionViewModel : ObservableObject
    {
        string _displayName;
        protected readonly SequenceManagerSequenceInfoViewModel _functionData;

        protected SequenceManagerFunctionViewModel(SequenceManagerSequenceInfoViewModel functionData, string displayName)
        {
            _displayName = displayName;
            _functionData = functionData;
        }

        public SequenceManagerSequenceInfoViewModel Data
        {
            get{ return _functionData; }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                RaisePropertyChanged(() => DisplayName);
            }
        }

        /// <summary>
        /// Subclasses call this again after their operation changes the shared data, so the prompt
        /// matches the new state.
        /// </summary>
        public abstract void UpdateText();
    }
}
