/*
 * Stands in for a sequence action whose device is not present. It exposes the stored action's
 * function names, a caller-supplied description and its parameters as read-only view models.
 * Validation does not inspect the parameters and always reports the device as unavailable.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class AbsentDeviceActionViewModel : SequenceElementViewModel
    {
        #region Fields

        private readonly AbsentDeviceAction _deviceAction;

        private readonly string _description;

        readonly ReadOnlyCollection<AbsentDeviceActionParameterViewModel> _parameters;

        #endregion Fields

        #region Constructors

        public AbsentDeviceActionViewModel(AbsentDeviceAction deviceSequence, string description, ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel) : base(sequenceOwner, sequenceElementOwner, topLevel)
        {
            _deviceAction = deviceSequence;
            // Marks this element as function level. The event-level elements and the header use
            // LevelTypes.Event instead.
            _level = LevelTypes.Function;

            _description = description;

            //Convert parameters to list of parameter VMs
            var parameterVMs = _deviceAction.ParameterList.Select(item => new AbsentDeviceActionParameterViewModel(item)).ToList();
            // The wrappers are built once here, so parameters added to ParameterList after
            // construction do not appear in Parameters.
            _parameters = new ReadOnlyCollection<AbsentDeviceActionParameterViewModel>(parameterVMs);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Null when the element owner is not a DeviceSequenceViewModel.
        /// </summary>
        public DeviceSequenceViewModel Owner => ElementOwner as DeviceSequenceViewModel;

        public AbsentDeviceAction DeviceSequence => _deviceAction;

        public string FunctionDisplayName => _deviceAction.FunctionDisplayName;

        public string FunctionName => _deviceAction.FunctionName;

        public string Description => _description;

        public ReadOnlyCollection<AbsentDeviceActionParameterViewModel> Parameters => _parameters;

        /// <summary>
        /// Lets the view hide the parameter area for actions that have no parameters.
        /// </summary>
        public bool ShowParameters => _parameters.Count > 0;

        #endregion Properties

        #region Methods



        /// <summary>
        /// Adds exactly one result per call, with an empty third argument and the text Device not
        /// available, and still returns true. The eventNo and deviceRef are passed through
        /// unchanged.
        /// </summary>
        public override bool ValidateElement(int eventNo, DeviceReference deviceRef, bool autoCorrect, List<SequenceValidationResult> results, SequenceValidationDefinition validationDefinition)
        {
            results.Add(new SequenceValidationResult(eventNo, deviceRef, "", "Device not available"));
            return true;
        }

        #endregion Methods
    }
}
