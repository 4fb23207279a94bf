/*
 * Exposes a string function parameter for editing. Value reads and writes through the definition
 * against the inherited _parameters set and marks the element modified on each edit. After base
 * validation returns ModifiedValid, Value is raised again so the view shows the corrected string.
 */
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class StrDeviceActionParameterViewModel : DeviceActionParameterViewModel
    {
        private readonly FunctionParameterStrDefinitionBase _definition;

        public StrDeviceActionParameterViewModel(FunctionParameters pars, FunctionParameterStrDefinitionBase definition, ISequenceElementOwner sequenceElementOwner)
            : base(pars, definition, sequenceElementOwner)
        {
            _definition = definition;
        }

        public string Value
        {
            get { return _definition.GetValue(_parameters); }
            set
            {
                _definition.SetValue(_parameters, value);
                RaisePropertyChanged(() => Value);
                // Edits pass true to MarkAsModified, while the correction after validation passes
                // false.
                MarkAsModified(true);
            }
        }

        public override FunctionParameterDefinition.ValidationResult ValidateParameter(bool autoCorrect, ref string feedback)
        {
            var result = base.ValidateParameter(autoCorrect, ref feedback);
            // Only ModifiedValid triggers a refresh, so other results return without notifying the
            // view.
            if (result == FunctionParameterDefinition.ValidationResult.ModifiedValid)
            {
                RaisePropertyChanged(() => Value);
                MarkAsModified(false);
            }
            return result;
        }
    }
}
