/*
 * Edits a name-tag action, which gives a named label to a position in a device sequence. The
 * action's position and rename feedback are refreshed when it is constructed and each time it is
 * selected. The rename command takes the text in `NewNameTag`, rejects it if the parent sequence
 * already holds that tag, and otherwise stores it, rebuilds the parent's tag collection and
 * renames matching references. Feedback goes to `Comments` and `CommentState`.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public sealed class DeviceNameTagActionViewModel : DeviceActionBaseViewModel
    {
        public const string END = DeviceNameTagAction.End;

        private readonly DeviceNameTagAction _nameTagAction;
        private readonly DeviceSequenceViewModel _parent;
        private int _sequenceIndex;
        private string _newNameTag;
        private string _comments;
        private int _commentState;
        private ICommand _getNewNameRelayCommand;

        //relay command for the add button in the GUI
        public ICommand ClickNewNameCommand
        {
            // The command is created lazily on first access and then reused.
            get { return _getNewNameRelayCommand ?? (_getNewNameRelayCommand = new RelayCommand(UpdateName)); }
        }

        public DeviceNameTagActionViewModel(DeviceNameTagAction deviceAction, string description, ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel) : 
            base(deviceAction, description, sequenceOwner, sequenceElementOwner, topLevel)
        {
            _nameTagAction = deviceAction;
            // `UpdateNameTagInfo` uses `_parent` straight away, so construction expects the
            // element owner to be a `DeviceSequenceViewModel`.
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
            // Clears any earlier rename feedback and recomputes this element's index within the
            // parent sequence.
            _commentState = 0;
            _comments = ""; 
            SequenceIndex = _parent.IndexOf(this);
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

        public string NameTag
        {
            get { return _nameTagAction.Parameters.NameTag; }
            set
            {
                _nameTagAction.Parameters.NameTag = value;
                RaisePropertyChanged(() => NameTag);
                MarkAsModified(this,ModifiedType.Modified);
            }
        }

        public string NewNameTag
        {
            get { return _newNameTag; }
            set
            {
                _newNameTag = value;
                RaisePropertyChanged(() => NewNameTag);
            }
        }

        public string Comments
        {
            get { return _comments; }
            set
            {
                _comments = value;
                RaisePropertyChanged(() => Comments);
            }
        }

        public int CommentState
        {
            get { return _commentState; }
            set
            {
                _commentState = value;
                RaisePropertyChanged(() => CommentState);
            }
        }

        private void UpdateName()
        {
            // When the new text equals the current tag, nothing happens and no feedback is given.
            if (NameTag != NewNameTag)
            {
                string originalName = NameTag;
                // The duplicate check looks up tag names among the values of the parent's
                // collection built from index 0. A clash sets `CommentState` to 1 and stops before
                // anything changes.
                if (_parent.NameTagCollection(0).ContainsValue(NewNameTag))
                {
                    CommentState = 1;
                    Comments = "A tag already exists with the name " + NewNameTag;                    
                    return;
                }
                // The tag is stored and the parent's collection rebuilt before `RenameNameTag`
                // moves references from the old name to the new one. The count it returns selects
                // the message. Example: 0 updates gives "Name Tag updated to …".
                NameTag = NewNameTag;
                _parent.RebuildNameTagCollection();
                int updates = _parent.RenameNameTag(NameTag, originalName);
                CommentState = 0;
                Comments = updates == 0 ? "Name Tag updated to " + NameTag : "Name Tag and Repeats updated to " + NameTag;
            }
        }

        public override bool ValidateElement(int eventNo, DeviceReference deviceRef,bool autoCorrect, List<SequenceValidationResult> results, SequenceValidationDefinition validationDefinition)
        {
            ClearInvalidFlag();

            // The parent decides whether the tag is valid. A failure records the tag text as the
            // offending value and marks this element invalid.
            if (!_parent.VerifyNameTag(this))
            {
                results.Add(new SequenceValidationResult(eventNo, deviceRef, NameTag, "Invalid Name Tag"));
                MarkAsInvalid(InvalidType.Invalid, false);
            }

            return !IsInvalid;
        }
    }
}
