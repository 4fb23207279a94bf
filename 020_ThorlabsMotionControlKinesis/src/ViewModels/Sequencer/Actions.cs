/*
 * Provides the sequencer view models for repeat-run options, for the End marker with its
 * per-device restore options, and for the shared base of device actions. Each wrapper keeps no
 * copy of the settings. Its getters read from a model object, and its setters write straight back
 * to that object, raise change notifications and flag the owning sequence as modified.
 * `SequenceEndEventViewModel` builds one `SequenceDeviceEndViewModel` per device definition and
 * rebuilds that list whenever the sequence's device collection reports an update.
 * `DeviceActionBaseViewModel.CreateViewModel` chooses the concrete action view model from the
 * runtime type of the action it is given.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Timers;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.Kinesis.Model;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Action = System.Action;
using Timer = System.Timers.Timer;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    /// <summary>
    /// Wraps a `RepeatRunOptions` model. The only state held here is whether the options panel is
    /// expanded.
    /// </summary>
    public class RepeatRunOptionsViewModel : ObservableObject
    {
        private readonly RepeatRunOptions _runOptions;
        private readonly ISequenceViewModel _owner;
        private bool _showOptions;

        public RepeatRunOptionsViewModel(RepeatRunOptions runOptions, ISequenceViewModel owner, bool collapsable)
        {
            _owner = owner;
            _runOptions = runOptions;
            // A panel that cannot collapse is always shown. A collapsable one starts in the user's
            // saved `ShowRepeatOptions` state. For example, `collapsable` false gives true
            // whatever the saved preference is.
            _showOptions = !collapsable || UserSequencerOptions.Instance.ShowRepeatOptions;
            Collapsable = collapsable;
        }

        public bool ShowOptions
        {
            get { return _showOptions; }
            set
            {
                _showOptions = value;
                // Only collapsable instances write their expanded state back to user options, so a
                // fixed panel never changes the saved preference.
                if (Collapsable)
                {
                    UserSequencerOptions.Instance.ShowRepeatOptions = value;
                }
                RaisePropertyChanged(() => ShowOptions);
            }
        }

        public bool Collapsable { get; private set; }

        public int RepeatCount
        {
            get { return _runOptions.RepeatCount; }
            set
            {
                // The equality guard stops a binding that writes back the same value from raising
                // a notification or marking the owner modified.
                if (_runOptions.RepeatCount != value)
                {
                    _runOptions.RepeatCount = value;
                    RaisePropertyChanged(() => RepeatCount);
                    // With no owner, the edit still goes into the model, but nothing is flagged as
                    // modified.
                    if (_owner != null)
                    {
                        _owner.MarkAsModified();
                    }
                }
            }
        }

        public bool RepeatRun
        {
            get { return _runOptions.RepeatRun; }
            set
            {
                if (_runOptions.RepeatRun != value)
                {
                    _runOptions.RepeatRun = value;
                    RaisePropertyChanged(() => RepeatRun);
                    // `ShowRunCount` and `ShowRepeatContinuously` are both derived from
                    // `RepeatRun`, so they are re-announced to make bound visibility update.
                    RaisePropertyChanged(() => ShowRunCount);
                    RaisePropertyChanged(() => ShowRepeatContinuously);
                    if (_owner != null)
                    {
                        _owner.MarkAsModified();
                    }
                }
            }
        }

        public bool RepeatContinuously
        {
            get { return _runOptions.RepeatContinuously; }
            set
            {
                if (_runOptions.RepeatContinuously != value)
                {
                    _runOptions.RepeatContinuously = value;
                    RaisePropertyChanged(() => RepeatContinuously);
                    // `RepeatContinuously` feeds only `ShowRunCount`, so `ShowRepeatContinuously`
                    // is not re-announced here.
                    RaisePropertyChanged(() => ShowRunCount);
                    if (_owner != null)
                    {
                        _owner.MarkAsModified();
                    }
                }
            }
        }

        public bool ResetTotalCycleCount
        {
            get { return _runOptions.ResetTotalCycleCount; }
            set
            {
                if (_runOptions.ResetTotalCycleCount != value)
                {
                    _runOptions.ResetTotalCycleCount = value;
                    RaisePropertyChanged(() => ResetTotalCycleCount);
                    if (_owner != null)
                    {
                        _owner.MarkAsModified();
                    }
                }
            }
        }

        public bool ShowRunCount
        {
            // Example: `RepeatRun` true and `RepeatContinuously` false shows the count. Turning
            // `RepeatContinuously` on hides the count again.
            get { return RepeatRun && !RepeatContinuously; }
        }

        public bool ShowRepeatContinuously
        {
            get { return RepeatRun; }
        }
    }

    /// <summary>
    /// Represents one device row on the End event and exposes the post-sequence restore flags
    /// stored on that device's `DeviceDefinition`.
    /// </summary>
    public class SequenceDeviceEndViewModel : SequenceElementViewModel
    {
        private readonly DeviceDefinition _deviceDefinition;

        public SequenceDeviceEndViewModel(ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel, DeviceDefinition deviceDefinition) : 
            base(sequenceOwner, sequenceElementOwner, topLevel)
        {
            _deviceDefinition = deviceDefinition;
        }

        public string Description
        {
            get { return _deviceDefinition.DeviceName; }
        }

        public string Name
        {
            get { return _deviceDefinition.DeviceReference.Fullname; }
        }

        public override bool ValidateElement(int eventNo, DeviceReference deviceRef, bool autoCorrect, List<SequenceValidationResult> results, SequenceValidationDefinition validationDefinition)
        {
            // An End row holds only restore choices, so it adds no validation results and always
            // passes.
            return true;
        }

        public bool CanFullRestore
        {
            // Full restore is offered only when the device's option is `FullRestoreMustStop` and
            // parameter restore is switched on. Clearing `ParamsRestore` therefore hides full
            // restore.
            get { return _deviceDefinition.PostSequenceDeviceOptions == PostSequenceRestoreTypes.FullRestoreMustStop && ParamsRestore; }
        }

        public bool CanParamsRestore
        {
            // Parameter restore is offered for every post-sequence option except `NoRestore`.
            get { return _deviceDefinition.PostSequenceDeviceOptions != PostSequenceRestoreTypes.NoRestore; }
        }

        public bool FullRestore
        {
            get { return _deviceDefinition.FullRestore; }
            set
            {
                _deviceDefinition.FullRestore = value;
                // There is no equality guard here, so every assignment, even of the same value,
                // marks the element modified.
                MarkAsModified(this,ModifiedType.Modified);
                RaisePropertyChanged(() => FullRestore);
            }
        }

        public bool ParamsRestore
        {
            get { return _deviceDefinition.RestoreParameters; }
            set
            {
                _deviceDefinition.RestoreParameters = value;
                MarkAsModified(this, ModifiedType.Modified);
                RaisePropertyChanged(() => ParamsRestore);
                // `CanFullRestore` depends on `ParamsRestore`, so it is re-announced as well.
                RaisePropertyChanged(() => CanFullRestore);
            }
        }
    }

    /// <summary>
    /// Marks the end of a sequence, carries no model event, and lists the sequence's current
    /// devices with their restore options.
    /// </summary>
    public sealed class SequenceEndEventViewModel : SequenceEventBaseViewModel
    {
        private ObservableCollection<SequenceDeviceEndViewModel> _devices;

        public SequenceEndEventViewModel(ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel) : 
            base(sequenceOwner, sequenceElementOwner, topLevel, "End", false)
        {
            DisplayName = "End";
            DisplayText = "";
            // Runs after the base constructor so that `TopLevel` and the owners are already set
            // when the device rows are built.
            CreateViewModels();            
        }
        
        private void Devices_DevicesUpdated(object sender, EventArgs e)
        {
            // Only a `DeviceDefinitionCollection` sender triggers a rebuild. Any other sender
            // leaves `Devices` unchanged.
            var devices = sender as DeviceDefinitionCollection;
            if (devices != null)
            {
                // Replaces the whole collection with fresh row view models built from the sender's
                // current definitions, rather than updating rows in place.
                Devices = new ObservableCollection<SequenceDeviceEndViewModel>(devices.Definitions.Select(item =>
                {
                    return new SequenceDeviceEndViewModel(_sequenceOwner, _sequenceElementOwner, TopLevel, item);
                }));
            }
        }
        private void CreateViewModels()
        {
            // The modified flag is cleared before the rows are built, so creating them does not
            // count as an edit.
            ClearModifiedFlag();
            //if for some reason TopLevel.SequenceViewModel is null we cannot associate the end devices with the list of devices in the sequence - this end event
            //will always refer to the sequence that created it, but we always show the current devices in the sequencer
            if (TopLevel.SequenceViewModel != null)
            {
                // Subscribing keeps the rows in step with later device changes. When
                // `SequenceViewModel` is null, `Devices` is left unassigned.
                TopLevel.SequenceViewModel.Sequence.Devices.DevicesUpdated += Devices_DevicesUpdated;
                Devices = new ObservableCollection<SequenceDeviceEndViewModel>(TopLevel.SequenceViewModel.Sequence.Devices.Definitions.Select(item =>
                {
                    return new SequenceDeviceEndViewModel(_sequenceOwner, _sequenceElementOwner,TopLevel, item);
                }));
            }
        }

        public override SequenceEventBase SequenceEvent
        {
            //there is no sequence event associated with an end point - it is just a marker
            get { return null; }
        }

        public override bool ValidateElement(int eventNo, DeviceReference deviceRef, bool autoCorrect, List<SequenceValidationResult> results, SequenceValidationDefinition validationDefinition)
        {
            // Adds no results of its own. The return value reflects only the invalid state left
            // after `ClearInvalidFlag`.
            ClearInvalidFlag();
            return !IsInvalid;
        }

        public override bool CanManipulate
        {
            // The End marker cannot be moved or edited as an element, only viewed.
            get { return false; }
        }

        public override bool CanView
        {
            get { return true; }
        }

        public ObservableCollection<SequenceDeviceEndViewModel> Devices
        {
            get { return _devices; }
            set
            {
                _devices = value;
                RaisePropertyChanged(() => Devices);
                // `OptionsAvailable` is computed from `Devices`, so a new collection re-announces
                // it too.
                RaisePropertyChanged(() => OptionsAvailable);
            }
        }

        public bool OptionsAvailable
        {
            // True when at least one device row exists.
            get { return Devices.Count > 0; }
        }
    }

    //an abstract base view model from which views of each of the basic action types can inherit - this is used instead of simple DataTemplates in order to sense
    //the type of the model and act accordingly
    public abstract class DeviceActionBaseViewModel : SequenceElementViewModel
    {
        /// <summary>
        /// The action model that `FunctionDisplayName`, `FunctionName` and `FunctionDetail` all
        /// read through.
        /// </summary>
        private readonly IDeviceAction _deviceAction;
        private readonly string _description;


        public static DeviceActionBaseViewModel CreateViewModel(DeviceAction deviceAction, IEnumerable<FunctionParameterDefinition> parameterDefinitions,
            string description, string longDescription, ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel)
        {

            // Checks the name-tag type first and the repeat type second. Any other action falls
            // through to the general `DeviceActionViewModel`, which is the only one that receives
            // `parameterDefinitions` and `longDescription`.
            if (deviceAction is DeviceNameTagAction)
            {
                return new DeviceNameTagActionViewModel(deviceAction as DeviceNameTagAction, description, sequenceOwner, sequenceElementOwner, topLevel);
            }

            if (deviceAction is DeviceRepeatAction)
            {
                return new DeviceRepeatActionViewModel(deviceAction as DeviceRepeatAction, description,sequenceOwner, sequenceElementOwner, topLevel);
            }

            return new DeviceActionViewModel(deviceAction, parameterDefinitions, description, longDescription,sequenceOwner, sequenceElementOwner, topLevel);
        }
        

        protected DeviceActionBaseViewModel(DeviceAction deviceSequence, string description, ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel) : 
            base(sequenceOwner, sequenceElementOwner, topLevel)
        {
            _deviceAction = deviceSequence;
            // Every device action element is placed at the `Function` level.
            _level = LevelTypes.Function;
            _description = description;
        }

        public DeviceSequenceViewModel Owner
        {
            // Null when the element's owner is not a `DeviceSequenceViewModel`.
            get { return ElementOwner as DeviceSequenceViewModel; }
        }
        
        public IDeviceAction DeviceSequence
        {
            get { return _deviceAction; }
        }

        public string FunctionDisplayName
        {
            get { return _deviceAction.FunctionDisplayName; }
        }

        public string FunctionName
        {
            get { return _deviceAction.FunctionName; }
        }

        public virtual string FunctionDetail
        {
            // Passes null to the model's `FunctionDetail`. Subclasses can override this to supply
            // their own detail text.
            get {return _deviceAction.FunctionDetail(null);}
        }

        public string Description
        {
            get { return _description; }
        }

        public virtual bool QuickValidateElement(FunctionParameterDefinition.ValidationMethod mode)
        {
            // The default quick check accepts every validation mode. Subclasses override it to
            // apply real checks.
            return true;
        }
    }
}
