/*
 * Exposes one boolean parameter of a device function to the view as a bindable Value, reading and
 * writing it through the parameter definition on the parameter set that the base class holds.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class BoolDeviceActionParameterViewModel : DeviceActionParameterViewModel
    {

        private readonly FunctionParameterBoolDefinitionBase _definition;

        public BoolDeviceActionParameterViewModel(FunctionParameters pars,  FunctionParameterBoolDefinitionBase definition, ISequenceElementOwner sequenceElementOwner)
            : base(pars, definition, sequenceElementOwner)
        {
            _definition = definition;
        }

        public bool Value
        {
            set
            {
                _definition.SetValue(_parameters, value);
                RaisePropertyChanged(() => Value);
                MarkAsModified(true);
            }
            get
            {
                return _definition.GetValue(_parameters);
            }
        }

        public override FunctionParameterDefinition.ValidationResult ValidateParameter(bool autoCorrect, ref string feedback)
        {
            var res = base.ValidateParameter(autoCorrect, ref feedback);

            // When base validation returns ModifiedValid, the value in the parameter set may
            // differ from what the view last showed, so Value is raised again to refresh the view
            // and MarkAsModified is called with false, unlike the true passed by the setter.
            if (res == FunctionParameterDefinition.ValidationResult.ModifiedValid)
            {
                RaisePropertyChanged(() => Value);
                MarkAsModified(false);
            }
            return res;

        }

    }
}
