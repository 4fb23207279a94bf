/*
 * Exposes a TimeSpan function parameter for editing. Value reads and writes through the definition
 * against the inherited _parameters set. The minimum, maximum and the flags for showing minutes
 * and hours are taken from the definition once, in the constructor. Validation follows the same
 * pattern as the other parameter types: a ModifiedValid result from the base re-raises Value so
 * the view shows the corrected time.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class TimeSpanDeviceActionParameterViewModel : DeviceActionParameterViewModel
    {
        private readonly FunctionParameterTimeSpanDefinitionBase _definition;
        private bool _showHours;
        private bool _showMinutes;
        private TimeSpan _maxTime;
        private TimeSpan _minTime;

        public TimeSpanDeviceActionParameterViewModel(FunctionParameters pars, FunctionParameterTimeSpanDefinitionBase definition, ISequenceElementOwner sequenceElementOwner)
            : base(pars, definition, sequenceElementOwner)
        {
            _definition = definition;
            // The bounds are copied once, so later changes to the definition's bounds do not reach
            // MinTime or MaxTime.
            MinTime = _definition.MinValue;
            MaxTime = _definition.MaxValue;
            // The minutes field is shown when the maximum is at least one minute, and the hours
            // field when it is at least one hour. For example, a 30 second maximum shows neither,
            // 5 minutes shows minutes only, and 2 hours shows both.
            ShowMinutes = _definition.MaxValue >= new TimeSpan(0, 1, 0);
            ShowHours = _definition.MaxValue >= new TimeSpan(1, 0, 0);
        }

        public TimeSpan Value
        {
            get { return _definition.GetValue(_parameters); }
            set
            {
                // Value is not checked against MinTime or MaxTime here. Those bounds are only
                // exposed to the view.
                _definition.SetValue(_parameters, value);
                RaisePropertyChanged(() => Value);
                MarkAsModified(true);
            }
        }

        public TimeSpan MinTime
        {
            get { return _minTime; }
            set
            {
                _minTime = value;
                RaisePropertyChanged(() => MinTime);
            }
        }

        public TimeSpan MaxTime
        {
            get { return _maxTime; }
            set
            {
                _maxTime = value;
                RaisePropertyChanged(() => MaxTime);
            }
        }

        public bool ShowMinutes
        {
            get { return _showMinutes; }
            set
            {
                _showMinutes = value;
                RaisePropertyChanged(() => ShowMinutes);
            }
        }

        public bool ShowHours
        {
            get { return _showHours; }
            set
            {
                _showHours = value;
                RaisePropertyChanged(() => ShowHours);
            }
        }

        public override FunctionParameterDefinition.ValidationResult ValidateParameter(bool autoCorrect, ref string feedback)
        {
            var result = base.ValidateParameter(autoCorrect, ref feedback);
            // A corrected value re-raises Value and passes false to MarkAsModified, while user
            // edits pass true.
            if (result == FunctionParameterDefinition.ValidationResult.ModifiedValid)
            {
                RaisePropertyChanged(() => Value);
                MarkAsModified(false);
            }
            return result;
        }

    }
}
