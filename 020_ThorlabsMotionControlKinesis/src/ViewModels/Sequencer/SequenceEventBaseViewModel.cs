/*
 * Base for event-level elements in the sequence tree. It holds the display name, display text and
 * class name that views bind to, and each subclass supplies the concrete model event through
 * SequenceEvent.
 */
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public abstract class SequenceEventBaseViewModel : SequenceElementViewModel
    {
        #region Fields

        private string _displayName;

        private string _displayText;

        private string _className;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// ClassName is assigned through its setter so a change notification is raised. The level
        /// is fixed to Event for every subclass.
        /// </summary>
        protected SequenceEventBaseViewModel(ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel, string className, bool expanded) : base(sequenceOwner, sequenceElementOwner, topLevel)
        {
            ClassName = className;
            IsExpanded = expanded;
            _level = LevelTypes.Event;
        }

        #endregion Constructors

        #region Properties

        public abstract SequenceEventBase SequenceEvent { get; }


        public string DisplayName

        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                RaisePropertyChanged(()=>DisplayName);
                RaisePropertyChanged(()=>LongDisplayName);
            }
        }

        public string DisplayText
        {
            get { return _displayText; }
            set
            {
                _displayText = value;
                RaisePropertyChanged(() => DisplayText);
                RaisePropertyChanged(()=>LongDisplayName);
            }
        }

        /// <summary>
        /// Joined with a single space: DisplayName Move and DisplayText to 10 give Move to 10. A
        /// null part becomes empty text and leaves a stray space. Both setters raise this property
        /// because it is derived from them.
        /// </summary>
        public string LongDisplayName => $"{_displayName} {_displayText}";

        public string ClassName
        {
            get { return _className; }
            set
            {
                _className = value;
                RaisePropertyChanged(()=>ClassName);
            }
        }
        #endregion Properties
    }
}
