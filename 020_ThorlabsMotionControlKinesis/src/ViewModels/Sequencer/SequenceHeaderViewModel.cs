/*
 * View model for the header row of a sequence. It mirrors the owning SequenceViewModel's name,
 * path and modified or invalid flags, and turns those flags into a short status text. Because its
 * own flags are read from the parent, the parent's changes must be relayed through
 * DoPropertyChanged for the header to refresh. It passes validation without adding results and
 * sets CanRemove to false on each selection change.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class SequenceHeaderViewModel : SequenceElementViewModel
    {
        #region Fields

        private string _sequenceStatus;

        private bool _showDescription;

        #endregion Fields

        #region Constructors

        public SequenceHeaderViewModel(ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel) : base(sequenceOwner, sequenceElementOwner, topLevel)
        {
            _level = LevelTypes.Event;
            // Starts from the shared user option, and the ShowDescription setter writes changes
            // back to it.
            _showDescription = UserSequencerOptions.Instance.ShowHelpOptions;
        }

        #endregion Constructors


        #region Properties

        /// <summary>
        /// Re-raises a named parent property on this header. The two flag names also recompute
        /// SequenceStatus, and any other name is ignored.
        /// </summary>
        public void DoPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(ShowIsModified):
                    RaisePropertyChanged(() => ShowIsModified);
                    SetSequenceStatus();
                    break;
                case nameof(ShowIsInvalid):
                    RaisePropertyChanged(() => ShowIsInvalid);
                    SetSequenceStatus();
                    break;
                case nameof(SequenceName):
                    RaisePropertyChanged(() => SequenceName);
                    break;
                case nameof(SequencePath):
                    RaisePropertyChanged(() => SequencePath);
                    break;

            }
        }

        public override void SelectedItemChanged()
        {
            base.SelectedItemChanged();
            // Set after the base call so the header stays non-removable whatever the base decided.
            CanRemove = false;
        }

        public override bool ValidateElement(int eventNo, DeviceReference deviceRef, bool autoCorrect, List<SequenceValidationResult> results, 
            SequenceValidationDefinition validationDefinition)
        {
            // Adds no results, since the header has nothing to validate.
            return true;
        }

        public bool ShowDescription
        {
            get { return _showDescription; }
            set
            {
                _showDescription = value;
                UserSequencerOptions.Instance.ShowHelpOptions = value;
                RaisePropertyChanged(()=>ShowDescription);
            }
        }

        /// <summary>
        /// Returns the parent SequenceViewModel's ShowIsModified, to update when the parent sequence ShowIsModified is updated
        /// </summary>
        public override bool ShowIsModified => this.SequenceViewModel.ShowIsModified;

        /// <summary>
        /// Returns the parent SequenceViewModel's ShowIsInvalid, to update when the parent sequence ShowIsInvalid is updated
        /// </summary>
        public override bool ShowIsInvalid => this.SequenceViewModel.ShowIsInvalid;

        public string SequenceStatus
        {
            get { return _sequenceStatus; }
            set
            {
                _sequenceStatus = value;
                RaisePropertyChanged(()=>SequenceStatus);
            }
        }

        public void SetSequenceStatus()
        {
            // Invalid takes precedence over modified: both flags give Invalid Sequence, modified
            // alone gives Modified, and neither gives an empty string.
            SequenceStatus = ShowIsInvalid ? "Invalid Sequence" : ShowIsModified ? "Modified" : "" ;
        }

        /// <summary>
        /// Null if the element owner is not a SequenceViewModel. The name, path and flag getters
        /// then throw, so the header needs such an owner.
        /// </summary>
        public SequenceViewModel SequenceViewModel  => _sequenceElementOwner as SequenceViewModel;

        public string SequenceName => this.SequenceViewModel.SequenceName;

        public string SequencePath => this.SequenceViewModel.SequencePath;
        #endregion Properties
    }
}
