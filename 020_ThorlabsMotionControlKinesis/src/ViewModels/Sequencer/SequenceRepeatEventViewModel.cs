/*
 * Wraps a repeat step of a sequence for the editor, passing edits of name, target tag, repeat
 * count and description straight to the model. Each edit raises a change notification, marks the
 * element modified and, where it matters, rebuilds the "To {tag} {count} time" display text. The
 * list of target tags is rebuilt from the owning sequence at construction and again each time the
 * item is selected, and "End" is added as the last choice. Validation checks the repeat count
 * range and asks the top-level sequence to check the repeat step.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public sealed class SequenceRepeatEventViewModel : SequenceEventBaseViewModel
    {
        private readonly SequenceRepeatEvent _sequenceEvent;
        private int _sequenceIndex;
        private List<string> _availableTags = new List<string>();

        public SequenceRepeatEventViewModel(SequenceRepeatEvent sequenceEvent, ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel)
            : base(sequenceOwner, sequenceElementOwner, topLevel, "Repeat", false)
        {
            _sequenceEvent = sequenceEvent;
            // A null or empty model name falls back to "Repeat" for display.
            DisplayName = string.IsNullOrEmpty(_sequenceEvent.Name) ? "Repeat" : _sequenceEvent.Name;
            // For example, tag "A" with count 3 gives "To A 3 time", and an empty tag with count 2
            // gives "To End 2 time".
            DisplayText = string.Format("To {0} {1} time", string.IsNullOrEmpty(_sequenceEvent.NameTag) ? "End" : _sequenceEvent.NameTag, _sequenceEvent.RepeatCount);
            CreateViewModels();
            // This runs after the modified flag is cleared. A model with no tag is given "End"
            // through the NameTag setter, so a new element with no tag ends up marked modified.
            UpdateNameTagInfo();
        }

        /// <summary>
        /// Selection re-reads the index and tag choices, so they match the sequence as it is now
        /// rather than as it was at construction.
        /// </summary>
        public override void SelectItem(bool topLevel)
        {
            base.SelectItem(topLevel);
            UpdateNameTagInfo();
        }

        private void UpdateNameTagInfo()
        {
            SequenceIndex = TopLevel.SequenceViewModel.IndexOf(this);
            // Tags are taken for this element's index and sorted with the default string comparer.
            // "End" is then added after the sort, so it is always last.
            var options = TopLevel.SequenceViewModel.NameTagCollection(_sequenceIndex).Select(item => item.Value).OrderBy(item => item).ToList();
            options.Add("End");
            AvailableTags = options;
            // Only an empty tag is replaced. An existing tag is kept even if it is not in the new
            // choices.
            if (string.IsNullOrEmpty(_sequenceEvent.NameTag))
            {
                NameTag = "End";
            }
        }

        private void CreateViewModels()
        {
            ClearModifiedFlag();
        }

        public override SequenceEventBase SequenceEvent
        {
            get { return _sequenceEvent; }
        }

        public int SequenceIndex
        {
            get { return _sequenceIndex; }
            set
            {
                _sequenceIndex = value;
                RaisePropertyChanged(() => SequenceIndex);
            }
        }

        public List<string> AvailableTags
        {
            get { return _availableTags; }
            set
            {
                _availableTags = value;
                RaisePropertyChanged(() => AvailableTags);
            }
        }

        public string NameTag
        {
            get { return _sequenceEvent.NameTag; }
            set
            {
                // The equality check means assigning the current tag raises nothing and does not
                // mark the element modified.
                if (_sequenceEvent.NameTag != value)
                {
                    _sequenceEvent.NameTag = value;
                    RaisePropertyChanged(() => NameTag);
                    MarkAsModified(this, ModifiedType.Modified);
                    DisplayText = string.Format("To {0} {1} time", string.IsNullOrEmpty(_sequenceEvent.NameTag) ? "End" : _sequenceEvent.NameTag, _sequenceEvent.RepeatCount);
                }
            }
        }

        public int RepeatCount
        {
            get { return _sequenceEvent.RepeatCount; }
            // There is no equality check and no range check here. Every assignment marks the
            // element modified, and the 1..10000 range is enforced only in ValidateElement.
            set
            {
                _sequenceEvent.RepeatCount = value;
                RaisePropertyChanged(() => RepeatCount);
                MarkAsModified(this, ModifiedType.Modified);
                DisplayText = string.Format("To {0} {1} time", string.IsNullOrEmpty(_sequenceEvent.NameTag) ? "End" : _sequenceEvent.NameTag, _sequenceEvent.RepeatCount);
            }
        }

        public string Description
        {
            get
            {
                return _sequenceEvent.Description ?? "";
            }
            set
            {
                _sequenceEvent.Description = value;
                RaisePropertyChanged(() => Description);
                MarkAsModified(this, ModifiedType.Modified);
            }
        }

        public string Name
        {
            get
            {
                // The getter shows "Unnamed" for null, while DisplayName uses "Repeat" for null or
                // empty.
                return _sequenceEvent.Name ?? "Unnamed";
            }
            set
            {
                _sequenceEvent.Name = value;
                RaisePropertyChanged(() => Name);
                MarkAsModified(this, ModifiedType.Modified);
                DisplayName = string.IsNullOrEmpty(_sequenceEvent.Name) ? "Repeat" : _sequenceEvent.Name;
            }
        }

        public override bool ValidateElement(int eventNo, DeviceReference deviceRef, bool autoCorrect, List<SequenceValidationResult> results, SequenceValidationDefinition validationDefinition)
        {
            // The invalid flag is cleared first, so the result reflects only this pass.
            // autoCorrect is not used, so a bad count is reported but not changed.
            ClearInvalidFlag();
            // The count must be 1 to 10000 inclusive. For example, 0 or 10001 adds an "Invalid
            // Repeat Count" result with no device and the count as its text.
            if (_sequenceEvent.RepeatCount < 1 || _sequenceEvent.RepeatCount > 10000)
            {
                results.Add(new SequenceValidationResult(eventNo, null, _sequenceEvent.RepeatCount.ToString(), "Invalid Repeat Count"));
                MarkAsInvalid(InvalidType.Invalid, false);
            }
            // A failed repeat-step check marks the element ChildModified rather than invalid, so
            // it does not change the return value.
            if (!TopLevel.SequenceViewModel.VerifyRepeatStep(this))
            {
                //Set Modified Flag
                MarkAsModified(this, ModifiedType.ChildModified);
            }
            return !IsInvalid;
        }
    }
}
