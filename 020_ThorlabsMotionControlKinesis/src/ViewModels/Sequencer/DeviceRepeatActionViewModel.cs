/*
 * Edits a repeat action, which loops back to a named tag in its device sequence, or to "End", a
 * set number of times. Each time the action is constructed or selected, it refreshes its index and
 * the list of tags the parent offers at that index. An empty target defaults to "End". Validation
 * checks the repeat count range and asks the parent to verify the repeat step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public sealed class DeviceRepeatActionViewModel : DeviceActionBaseViewModel
    {
        private int _sequenceIndex;
        private readonly DeviceRepeatAction _repeatAction;
        private readonly DeviceSequenceViewModel _parent;
        /// <summary>
        /// Starts as an empty list so bindings have a list before `UpdateNameTagInfo` assigns the
        /// real one.
        /// </summary>
        private List<string> _availableTags = new List<string>();
        
        public DeviceRepeatActionViewModel(DeviceRepeatAction deviceAction, string description, ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel) : 
            base(deviceAction, description, sequenceOwner, sequenceElementOwner, topLevel)
        {
            _repeatAction = deviceAction;
            _parent = sequenceElementOwner as DeviceSequenceViewModel;
            CreateViewModels();
            UpdateNameTagInfo();
        }

        public override void SelectItem(bool topLevel)
        {
            base.SelectItem(topLevel);
            UpdateNameTagInfo();
        }

        private void UpdateNameTagInfo()
        {
            // The index must be set first, because the tag lookup that follows is built for this
            // position.
            SequenceIndex = _parent.IndexOf(this);
            // Takes the tag names from the collection's values and sorts them with the default
            // string ordering. Example: tags "B" and "A" give ["A", "B", "End"].
            var tags = _parent.NameTagCollection(_sequenceIndex).Select(item =>
            {
                return item.Value;
            }).OrderBy(item =>
            {
                return item;
            }).ToList();
            // "End" is appended after sorting, so it is always the last choice.
            tags.Add("End");
            AvailableTags = tags;
            if (string.IsNullOrEmpty(_repeatAction.Parameters.NameTag))
            {
                // Goes through the `NameTag` setter, so filling in the "End" default raises a
                // notification and marks the element modified.
                NameTag = "End";
            }
        }

        private void CreateViewModels()
        {
            ClearModifiedFlag();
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
            get { return _repeatAction.Parameters.NameTag; }
            set
            {
                // The guard stops re-selecting the same tag from marking the element modified.
                if (_repeatAction.Parameters.NameTag != value)
                {
                    _repeatAction.Parameters.NameTag = value;                
                    RaisePropertyChanged(() => NameTag);
                    MarkAsModified(this,ModifiedType.Modified);
                }
            }
        }

        public int RepeatCount
        {
            get { return _repeatAction.Parameters.RepeatCount; }
            set
            {
                // There is no equality guard here, so every assignment marks the element modified.
                _repeatAction.Parameters.RepeatCount = value;
                RaisePropertyChanged(() => RepeatCount);
                MarkAsModified(this,ModifiedType.Modified);
            }
        }

        public override bool ValidateElement(int eventNo, DeviceReference deviceRef, bool autoCorrect,List<SequenceValidationResult> results, SequenceValidationDefinition validationDefinition)
        {
            ClearInvalidFlag();

            // Valid counts run from 1 to 10000 inclusive. For example, 0 or 10001 adds a result
            // carrying the count as text and marks the element invalid.
            if (_repeatAction.Parameters.RepeatCount < 1 || _repeatAction.Parameters.RepeatCount > 10000)
            {
                results.Add(new SequenceValidationResult(eventNo, deviceRef, _repeatAction.Parameters.RepeatCount.ToString(), "Invalid Repeat Count"));
                MarkAsInvalid(InvalidType.Invalid, false);
            }
            // A failed `VerifyRepeatStep` marks the element `ChildModified` rather than invalid,
            // so this check does not change the returned result.
            if (!_parent.VerifyRepeatStep(this))
            {
                MarkAsModified(this,ModifiedType.ChildModified);
            }
            return !IsInvalid;
        }
    }
}
