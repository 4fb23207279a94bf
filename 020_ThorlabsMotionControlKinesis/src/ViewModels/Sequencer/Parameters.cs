/*
 * Provides typed editors for one action parameter each: decimal, enum and int. Each editor reads
 * and writes its value through its parameter definition against the shared `FunctionParameters`.
 * Limits, step and units also come live from the definition. User edits call
 * `MarkAsModified(true)`. When base validation reports `ModifiedValid`, the value is re-announced
 * and `MarkAsModified(false)` is called instead.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class DecimalDeviceActionParameterViewModel : DeviceActionParameterViewModel
    {
        /// <summary>
        /// The definition supplies the value conversion, limits, step, units and enabled state on
        /// every read.
        /// </summary>
        private readonly FunctionParameterValueDefinitionBase _definition;

        public DecimalDeviceActionParameterViewModel(FunctionParameters pars, FunctionParameterValueDefinitionBase definition, ISequenceElementOwner sequenceElementOwner) : 
            base(pars, definition, sequenceElementOwner)
        {
            _definition = definition;
            // Only definitions that implement `IScaledActorDefinition` raise settings changes.
            // Other decimal parameters are never rebound this way.
            var actor = _definition as IScaledActorDefinition;
            if (actor != null)
            {
                actor.ActorSettingsChanged += scaledActorDefinition_ActorSettingsChanged;
            }
        }

        private void scaledActorDefinition_ActorSettingsChanged(object sender, ActorSettingsChangedEventArgs e)
        {
            // A settings change re-announces the limits, step, units and value so bound controls
            // re-read them from the definition.
            Rebind();
        }

        public decimal Value
        {
            get { return _definition.GetValue(_parameters); }
            set
            {
                _definition.SetValue(_parameters, value);
                RaisePropertyChanged(() => Value);
                // User edits pass true here, while corrections found during validation pass false.
                MarkAsModified(true);
            }
        }

        public override FunctionParameterDefinition.ValidationResult ValidateParameter(bool autoCorrect, ref string feedback)
        {
            FunctionParameterDefinition.ValidationResult result = base.ValidateParameter(autoCorrect, ref feedback);
            // `ModifiedValid` means base validation changed the stored value to make it valid, so
            // the value is re-announced for the UI to show the corrected number.
            if (result == FunctionParameterDefinition.ValidationResult.ModifiedValid)
            {
                RaisePropertyChanged(() => Value);
                MarkAsModified(false);
            }
            // The limits, step and units are re-announced after every validation, whatever the
            // result, so bound controls read them again.
            RaisePropertyChanged(() => MinimumValue);
            RaisePropertyChanged(() => MaximumValue);
            RaisePropertyChanged(() => Increment);
            RaisePropertyChanged(() => Units);
            return result;
        }

        private void Rebind()
        {
            RaisePropertyChanged(() => MinimumValue);
            RaisePropertyChanged(() => MaximumValue);
            RaisePropertyChanged(() => Increment);
            RaisePropertyChanged(() => Units);
            RaisePropertyChanged(() => Value);
        }



        public decimal MinimumValue
        {
            get { return _definition.MinValue; }            
        }

        public decimal MaximumValue
        {
            get { return _definition.MaxValue; }
        }

        public decimal Increment
        {
            get { return _definition.Step; }
        }

        public string Units
        {
            // Units are formatted from the definition's device units each time they are read.
            get { return _definition.ParameterDeviceUnits.DisplayUnits(); }
        }

        public bool IsEnabled
        {
            get { return _definition.IsEnabled; }
        }

    }

    public class EnumDeviceActionParameterViewModel : DeviceActionParameterViewModel
    {
        private readonly FunctionParameterEnumDefinitionBase _definition;
        private readonly Dictionary<object,string> _values;

        public EnumDeviceActionParameterViewModel(FunctionParameters pars, FunctionParameterEnumDefinitionBase definition, ISequenceElementOwner sequenceElementOwner) : base(pars, definition, sequenceElementOwner)
        {
            _definition = definition;
            // The value-to-label map is fetched once at construction and reused by `Values` from
            // then on.
            _values = _definition.GetObjects();
        }

        public Dictionary<object,string> Values
        {
            get { return _values; }
        }

        public object SelectedItem
        {
            // Each read and write goes through the definition for the current `_parameters`.
            // Assigning an item marks the element modified as a user edit.
            get { return _definition.GetObject(_parameters); }
            set
            {
                _definition.SetObject(_parameters, value);                
                RaisePropertyChanged(() => SelectedItem);
                MarkAsModified(true);
            }
        }

        public override FunctionParameterDefinition.ValidationResult ValidateParameter(bool autoCorrect, ref string feedback)
        {
            FunctionParameterDefinition.ValidationResult result = base.ValidateParameter(autoCorrect, ref feedback);
            // Only a `ModifiedValid` result re-announces the selection, because base validation
            // changed it.
            if (result == FunctionParameterDefinition.ValidationResult.ModifiedValid)
            {
                RaisePropertyChanged(() => SelectedItem);
                MarkAsModified(false);
            }
            return result;
        }
    }

    public class IntDeviceActionParameterViewModel : DeviceActionParameterViewModel
    {
        private readonly FunctionParameterIntDefinitionBase _definition;

        public IntDeviceActionParameterViewModel(FunctionParameters pars, FunctionParameterIntDefinitionBase definition, ISequenceElementOwner sequenceElementOwner) : 
            base(pars, definition, sequenceElementOwner)
        {
            // Unlike the decimal editor, this one does not subscribe to actor settings changes, so
            // its limits refresh only through validation.
            _definition = definition;
        }

        public int Value
        {
            get { return _definition.GetValue(_parameters); }
            set
            {
                _definition.SetValue(_parameters, value);
                RaisePropertyChanged(() => Value);
                MarkAsModified(true);
            }
        }

        public override FunctionParameterDefinition.ValidationResult ValidateParameter(bool autoCorrect, ref string feedback)
        {
            FunctionParameterDefinition.ValidationResult result = base.ValidateParameter(autoCorrect, ref feedback);
            if (result == FunctionParameterDefinition.ValidationResult.ModifiedValid)
            {
                RaisePropertyChanged(() => Value);
                MarkAsModified(false);
            }
            // The limits and step are re-announced after every validation. `Units` is not included
            // here.
            RaisePropertyChanged(() => MinimumValue);
            RaisePropertyChanged(() => MaximumValue);
            RaisePropertyChanged(() => Increment);
            return result;
        }

        public int MinimumValue
        {
            get { return _definition.MinValue; }
        }

        public int MaximumValue
        {
            get { return _definition.MaxValue; }
        }

        public int Increment
        {
            get { return _definition.Step; }
        }

        public string Units
        {
            // A plain string read from the definition. It is not formatted from device units as
            // the decimal editor's is.
            get { return _definition.Units; }
        }
    }
}
