/*
 * Edits a sequence name-tag event, passing Name, NameTag and Description through to the underlying
 * SequenceNameTagEvent and marking the element modified on each change. Renaming goes through a
 * separate NewNameTag and a command. UpdateName rejects a tag already in the top-level sequence's
 * tag collection; otherwise it applies the tag, rebuilds the collection and renames references,
 * reporting the result through Comments and CommentState. Construction and selection clear these
 * messages and refresh SequenceIndex from the top-level sequence. Validation asks the top-level
 * sequence to verify the tag.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public sealed class SequenceNameTagEventViewModel : SequenceEventBaseViewModel
    {
        #region Fields

        private readonly SequenceNameTagEvent _sequenceEvent;
        private int _sequenceIndex;
        private string _newNameTag;
        private string _comments;
        private int _commentState;

        #endregion

        #region Command
        private ICommand _getNewNameRelayCommand;
        public ICommand ClickNewNameCommand { get { return _getNewNameRelayCommand ?? (_getNewNameRelayCommand = new RelayCommand(UpdateName)); } }

        public override void SelectItem(bool topLevel)
        {
            // Refreshes the index after the base selection, since the event's position may have
            // changed since it was built.
            base.SelectItem(topLevel);
            UpdateNameTagInfo();
        }

        #endregion

        #region Constructor

        public SequenceNameTagEventViewModel(SequenceNameTagEvent sequenceEvent, ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel)
            : base(sequenceOwner, sequenceElementOwner, topLevel, "NameTag", false)
        {
            _sequenceEvent = sequenceEvent;
            // Shown defaults: an empty name displays as "Tag" and an empty tag as "End".
            DisplayName = string.IsNullOrEmpty(_sequenceEvent.Name) ? "Tag" : _sequenceEvent.Name;
            DisplayText = string.IsNullOrEmpty(_sequenceEvent.NameTag) ? "End" : _sequenceEvent.NameTag;
            // Clears the modified flag after the display setup, so a freshly built view model
            // starts unmodified.
            CreateViewModels();
            UpdateNameTagInfo();
        }


        #endregion

        #region methods

        private void UpdateNameTagInfo()
        {
            // Writes the backing fields directly, so no change notification is raised for Comments
            // or CommentState here.
            _commentState = 0;
            _comments = "";
            // The position of this view model within the top-level sequence. The constructor calls
            // this method, so TopLevel must already be set by the base constructor.
            SequenceIndex = TopLevel.SequenceViewModel.IndexOf(this);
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

        #endregion

        #region Properties

        public override SequenceEventBase SequenceEvent
        {
            get { return _sequenceEvent; }
        }

        public string NameTag
        {
            get { return _sequenceEvent.NameTag; }
            set
            {
                _sequenceEvent.NameTag = value;
                RaisePropertyChanged(() => NameTag);
                MarkAsModified(this, ModifiedType.Modified);
                // An emptied tag displays as "End", matching the constructor.
                DisplayText = string.IsNullOrEmpty(_sequenceEvent.NameTag) ? "End" : _sequenceEvent.NameTag;
            }
        }

        public string NewNameTag
        {
            get { return _newNameTag; }
            set
            {
                _newNameTag = value;
                RaisePropertyChanged(()=>NewNameTag);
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

        public string Description
        {
            get { return _sequenceEvent.Description ?? ""; }
            set
            {
                _sequenceEvent.Description = value;
                RaisePropertyChanged(() => Description);
                MarkAsModified(this, ModifiedType.Modified);
            }
        }

        public string Name
        {
            // A null name reads as "Unnamed", while DisplayName uses "Tag" for a null or empty
            // name.
            get { return _sequenceEvent.Name ?? "Unnamed"; }
            set
            {
                _sequenceEvent.Name = value;
                RaisePropertyChanged(() => Name);
                MarkAsModified(this, ModifiedType.Modified);
                DisplayName = string.IsNullOrEmpty(_sequenceEvent.Name) ? "Tag" : _sequenceEvent.Name;
            }
        }

        private void UpdateName()
        {
            // Does nothing when the new tag equals the current one.
            if (NameTag != NewNameTag)
            {
                // The old tag is kept so that references to it can be renamed once the new tag is
                // set.
                string oldName = NameTag;
                if (TopLevel.SequenceViewModel.NameTagCollection(0).ContainsValue(NewNameTag))
                {
                    // A duplicate sets CommentState to 1 and leaves the tag unchanged. Example:
                    // renaming to "Loop" while another event is tagged "Loop" only reports the
                    // clash.
                    CommentState = 1;
                    Comments = "A tag already exists with the name " + NewNameTag;
                }
                else
                {
                    NameTag = NewNameTag;
                    // The collection is rebuilt after the tag changes and before references are
                    // renamed.
                    TopLevel.SequenceViewModel.RebuildNameTagCollection();
                    var result = TopLevel.SequenceViewModel.RenameNameTag(NameTag, oldName);
                    CommentState = 0;
                    // A result of 0 reports the tag alone; any other result reports that repeats
                    // were updated too.
                    if (result == 0)
                        Comments = "Name Tag updated to " + NameTag;
                    else
                        Comments = "Name Tag and Repeats updated to " + NameTag;
                }
            }
        }

        #endregion

        #region Validation

        public override bool ValidateElement(int eventNo, DeviceReference deviceRef, bool autoCorrect, List<SequenceValidationResult> results, SequenceValidationDefinition validationDefinition)
        {
            // Cleared first so that a flag from an earlier run does not persist once the tag is
            // valid again.
            ClearInvalidFlag();
            if (!TopLevel.SequenceViewModel.VerifyNameTag(this))
            {
                results.Add(new SequenceValidationResult(eventNo, null, NameTag, "Invalid Name Tag"));
                MarkAsInvalid(InvalidType.Invalid, false);
            }
            return !IsInvalid;
        }
        #endregion

    }
}
