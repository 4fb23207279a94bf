/*
 * Wraps one parameter definition of a device function, together with the shared parameter set it
 * reads and writes, so that a sequence editor can show, validate and flag that parameter. The
 * static Factory picks a typed subclass from the definition's data type. Each instance keeps the
 * definition, the parameter set and the owning element. Validation and quick checks pass the
 * parameter set to the definition. A modification is reported up to the owner as a child change.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public abstract class DeviceActionParameterViewModel : SequenceElementBaseViewModel
    {
        /// <summary>
        /// Chooses the subclass from DataType and casts the definition to the matching definition
        /// type with as. A data type with no case here yields null, so callers must skip null
        /// results, as DeviceActionViewModel does.
        /// </summary>
        public static DeviceActionParameterViewModel Factory(FunctionParameters pars, FunctionParameterDefinition definition, ISequenceElementOwner sequenceElementOwner)
        {
            switch (definition.DataType)
            {
                case FunctionParameterDefinition.FunctionType.BoolType:
                    return new BoolDeviceActionParameterViewModel(pars, definition as FunctionParameterBoolDefinitionBase, sequenceElementOwner);
                case FunctionParameterDefinition.FunctionType.EnumType:
                    return new EnumDeviceActionParameterViewModel(pars, definition as FunctionParameterEnumDefinitionBase, sequenceElementOwner);
                case FunctionParameterDefinition.FunctionType.IntType:
                    return new IntDeviceActionParameterViewModel(pars, definition as FunctionParameterIntDefinitionBase, sequenceElementOwner);
                case FunctionParameterDefinition.FunctionType.DecimalType:
                    return new DecimalDeviceActionParameterViewModel(pars, definition as FunctionParameterValueDefinitionBase, sequenceElementOwner);
                case FunctionParameterDefinition.FunctionType.StringType:
                    return new StrDeviceActionParameterViewModel(pars, definition as FunctionParameterStrDefinitionBase, sequenceElementOwner);
                case FunctionParameterDefinition.FunctionType.TimeSpanType:
                    return new TimeSpanDeviceActionParameterViewModel(pars, definition as FunctionParameterTimeSpanDefinitionBase, sequenceElementOwner);
            }
            return null;
        }

        protected DeviceActionParameterViewModel(FunctionParameters pars, FunctionParameterDefinition definition, ISequenceElementOwner sequenceElementOwner)
        {
            _source = definition;
            _parameters = pars;
            _sequenceElementOwner = sequenceElementOwner;
        }

        public string Name
        {
            get { return _source.Name; }
        }

        public string Description
        {
            get { return _source.Description; }
        }

        public FunctionParameterDefinition Definition
        {
            get { return _source; }
        }

        public FunctionParameters Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// Runs the definition's check against the current parameter set and leaves this element's
        /// invalid flag untouched.
        /// </summary>
        public virtual bool QuickValidateParameter(FunctionParameterDefinition.ValidationMethod mode)
        {
            return _source.QuickValidateParameter(_parameters, mode);
        }

        public virtual FunctionParameterDefinition.ValidationResult ValidateParameter(bool autoCorrect, ref string feedback)
        {
            // Clearing first means a parameter that failed on an earlier pass and now passes loses
            // its flag. Only a result of exactly Invalid sets the flag again, so any other result
            // that is not Valid leaves the parameter unflagged.
            ClearInvalidFlag();

            FunctionParameterDefinition.ValidationResult result = _source.ValidateParameter(_parameters, autoCorrect, ref feedback);
            if (result == FunctionParameterDefinition.ValidationResult.Invalid)
                MarkAsInvalid(InvalidType.Invalid, false);
            return result;
        }

        /// <summary>
        /// Flags this parameter as Modified and then passes ChildModified to the owner. With update
        /// set to false, or with no owner, only this parameter is flagged.
        /// </summary>
        public void MarkAsModified(bool update = true)
        {
            MarkAsModified(this, ModifiedType.Modified);
            if (update && _sequenceElementOwner != null)
            {
                _sequenceElementOwner.MarkAsModified(this, ModifiedType.ChildModified);
            }
        }

        private readonly FunctionParameterDefinition _source;
        protected readonly FunctionParameters _parameters;
        protected ISequenceElementOwner _sequenceElementOwner;
    }
}
