/*
 * Presents one device action in a sequence as a view model built from its parameter definitions.
 * The constructor turns each definition into a parameter view model bound to the action's
 * parameter set. It keeps the full list for validation and detail text, and a filtered list of
 * changeable parameters for display. Validation walks every parameter, collects feedback into a
 * shared result list, and then lifts the modified and invalid states of the parameters up to this
 * element. Clearing the modified flag also clears it on each parameter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using EventArgs = System.EventArgs;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class DeviceActionViewModel : DeviceActionBaseViewModel
    {
        private readonly ReadOnlyCollection<DeviceActionParameterViewModel> _parameters;
        private readonly ReadOnlyCollection<DeviceActionParameterViewModel> _changeableParameters;
        private readonly string _longDescription;
        private SequenceElementViewModel.DropDownHelper _insertDropDown;
        private SequenceElementViewModel.DropDownHelper _appendDropDown;

        /// <summary>
        /// Created on first access and reused afterwards; AppendDropDown below follows the same
        /// pattern.
        /// </summary>
        public SequenceElementViewModel.DropDownHelper InsertDropDown
        {
            get { return _insertDropDown ?? (_insertDropDown = new SequenceElementViewModel.DropDownHelper(this)); }
        }

        public SequenceElementViewModel.DropDownHelper AppendDropDown
        {
            get { return _appendDropDown ?? (_appendDropDown = new SequenceElementViewModel.DropDownHelper(this)); }
        }

        public DeviceActionViewModel(Kinesis.Model.Sequencer.DeviceAction deviceSequence, IEnumerable<FunctionParameterDefinition> parameterDefinitions, string description, string longDescription, ISequenceOwner sequenceOwner, ISequenceElementOwner sequenceElementOwner, ITopLevelSequeneceItem topLevel)
            : base(deviceSequence, description, sequenceOwner, sequenceElementOwner, topLevel)
        {
            _longDescription = longDescription;
            // Every parameter is built against the same FunctionParameters of the underlying
            // action, so edits go straight into the model. The factory can return null, so such
            // entries are skipped before the CanChange filter below.
            var parameters = parameterDefinitions.Select(functionParameterDefinition => DeviceActionParameterViewModel.Factory(deviceSequence.FunctionParameters, functionParameterDefinition, this)).Where(deviceActionParameterViewModel => deviceActionParameterViewModel != null).ToList();
            // Only parameters whose definition allows change are shown through Parameters. Fixed
            // parameters still take part in validation and in FunctionDetail through _parameters.
            var changeableParameters = parameters.Where(deviceActionParameterViewModel => deviceActionParameterViewModel.Definition.CanChange).ToList();
            _parameters = new ReadOnlyCollection<DeviceActionParameterViewModel>(parameters.ToList());
            _changeableParameters = new ReadOnlyCollection<DeviceActionParameterViewModel>(changeableParameters);
        }

        public ReadOnlyCollection<DeviceActionParameterViewModel> Parameters
        {
            get { return _changeableParameters; }
        }

        public bool ShowParameters
        {
            get { return _changeableParameters.Count > 0; }
        }

        public string LongDescription
        {
            get { return _longDescription; }
        }

        /// <summary>
        /// The loop does not stop at the first failure, so every parameter is checked. The result
        /// is true only when all of them pass, and it is also true for an action with no
        /// parameters.
        /// </summary>
        public override bool QuickValidateElement(FunctionParameterDefinition.ValidationMethod mode)
        {
            var result = true;
            foreach (var deviceActionParameterViewModel in _parameters)
            {
                if (!deviceActionParameterViewModel.QuickValidateParameter(mode))
                    result = false;
            }
            return result;
        }

        public override bool ValidateElement(int eventNo, DeviceReference deviceRef, bool autoCorrect, List<SequenceValidationResult> results, Kinesis.Model.Sequencer.SequenceValidationDefinition validationDefinition)
        {
            ClearInvalidFlag();
            foreach (DeviceActionParameterViewModel deviceActionParameterViewModel in _parameters)
            {
                var feedback = "";
                // Any result other than Valid adds an entry, tagged with the event number, the
                // device and the function name and carrying the definition's feedback text. The
                // shared results list gathers these entries across elements.
                if (deviceActionParameterViewModel.ValidateParameter(autoCorrect, ref feedback) != FunctionParameterDefinition.ValidationResult.Valid)
                {
                    results.Add(new SequenceValidationResult(eventNo, deviceRef, FunctionName, feedback));
                }
            }

            if (_parameters.Any(item => item.IsModified))
                MarkAsModified(this, ModifiedType.ChildModified);

            // A parameter marked Invalid in the loop above makes this element ChildInvalid, and
            // the return value reads that flag.
            if (_parameters.Any(item => item.IsInvalid))
                MarkAsInvalid(InvalidType.ChildInvalid, false);

            return !IsInvalid;
        }

        public override string FunctionDetail
        {
            get
            {
                // Maps the name of each decimal parameter to its units for the model's detail
                // text. Two decimal parameters with the same name would make ToDictionary throw.
                Dictionary<string, string> argumentDictionary =
                    _parameters.OfType<DecimalDeviceActionParameterViewModel>().ToDictionary(item => item.Name,
                        item => item.Units);
                return DeviceSequence.FunctionDetail(argumentDictionary);
            }
        }

        public override void ClearModifiedFlag()
        {
            // After clearing its own flag, the action clears the flag on every parameter, so that
            // a later ValidateElement does not raise ChildModified again from old child state.
            base.ClearModifiedFlag();
            if (_parameters != null)
            {
                foreach (DeviceActionParameterViewModel deviceActionParameterViewModel in _parameters)
                {
                    deviceActionParameterViewModel.ClearModifiedFlag();
                }
            }
        }
    }
}
