/*
 * Edits the input amplifier section of NanoTrak settings: range change mode, low-pass filter,
 * settle sample count, and the lower and upper range change limits. The constructor fills the two
 * enum description tables the view offers as choices. GetSettings loads an
 * InputSignalAmplifierSettings block with owner updates switched off and passes each enum through
 * ValidateValue with a fallback. PutSettings copies the current values back. Setting either enum
 * property marks the section modified; the three numeric values live in child up/down editors that
 * are constructed with the owner.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using static Thorlabs.MotionControl.GenericNanoTrakCLI.LowPassFilters;
using static Thorlabs.MotionControl.GenericNanoTrakCLI.TIARangeParameters;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels
{
    public class InputSignalSettingsViewModel : NanoTrakSettingsViewModel
    {

        private Dictionary<TIAOddOrEven, string> _oddOrEvenTable;

        private Dictionary<LowPassFrequency, string> _lowPassFrequencyTable;

        private TIAOddOrEven _oddOrEven;
        private LowPassFrequency _lowPassFrequency;
        private DoubleUpDownViewModel _lowerChangeRangeLimit;
        private DoubleUpDownViewModel _upperChangeRangeLimit;
        private IntegerUpDownViewModel _settleSamples;

        public InputSignalSettingsViewModel(IEditableSource owner) : base(owner, false)
        {
            OddOrEvenTable = EnumAttribute.EnumDescriptions<TIAOddOrEven>();
            LowPassFrequencyTable = EnumAttribute.EnumDescriptions<LowPassFrequency>();
        }

        public override void GetSettings(INanoTrakDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid stays false unless an amplifier block is present and has been loaded.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);
            InputSignalAmplifierSettings settings = deviceSettings.InputAmplifier;
            if (settings != null)
            {
                _updateOwner = false;
                // ValidateValue is given a fallback: OddAndEven for the range mode, and the enum's
                // default value for the filter.
                OddOrEven = EnumAttribute.ValidateValue<TIAOddOrEven>(settings.ChangeRangeMode, TIAOddOrEven.OddAndEven);
                LowPassFrequency = EnumAttribute.ValidateValue<LowPassFrequency>(settings.LowPassFilter, default(LowPassFrequency));
                // Settle samples use bounds 2 and 32 with step 1. Both range change limits use
                // bounds 0 and 100 with step 1.0.
                SettleSamples = new IntegerUpDownViewModel(_owner, settings.SettleSamples, 2, 32, 1);
                LowerRangeChangeLimit = new DoubleUpDownViewModel(_owner, settings.LowerRangeChangeLimit, 0.0, 1e2, 1.0);
                UpperRangeChangeLimit = new DoubleUpDownViewModel(_owner, settings.UpperRangeChangeLimit, 0.0, 1e2, 1.0);
                // Owner updates resume only after every property and editor has been assigned.
                _updateOwner = true;
                // ActiveSettings is taken from the block for the load option in use.
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        /// <summary>
        /// Assumes GetSettings has created the three editors, since their values are read directly.
        /// </summary>
        public override void PutSettings(INanoTrakDeviceSettings deviceSettings)
        {
            InputSignalAmplifierSettings settings = deviceSettings.InputAmplifier;
            if (settings != null)
            {

                settings.ChangeRangeMode = _oddOrEven;
                settings.LowPassFilter = _lowPassFrequency;
                settings.SettleSamples = _settleSamples.Value;
                settings.LowerRangeChangeLimit = _lowerChangeRangeLimit.Value;
                settings.UpperRangeChangeLimit = _upperChangeRangeLimit.Value;
            }
        }


        /// <summary>
        /// Each set marks the section modified, including the assignment made during GetSettings.
        /// </summary>
        public TIAOddOrEven OddOrEven
        {
            get
            {
                return _oddOrEven;
            }
            set
            {
                _oddOrEven = value;
                RaisePropertyChanged(() => OddOrEven);
                MarkAsModified();
            }
        }
        public Dictionary<TIAOddOrEven, string> OddOrEvenTable
        {
            get { return _oddOrEvenTable; }
            set
            {
                _oddOrEvenTable = value;
                RaisePropertyChanged(() => OddOrEvenTable);
            }
        }

        /// <summary>
        /// Replacing the editor raises change notification but does not call MarkAsModified, unlike
        /// the enum properties.
        /// </summary>
        public DoubleUpDownViewModel LowerRangeChangeLimit
        {
            get
            {
                return _lowerChangeRangeLimit;
            }
            set
            {
                _lowerChangeRangeLimit = value;
                RaisePropertyChanged(() => LowerRangeChangeLimit);
            }
        }

        public DoubleUpDownViewModel UpperRangeChangeLimit
        {
            get
            {
                return _upperChangeRangeLimit;
            }
            set
            {
                _upperChangeRangeLimit = value;
                RaisePropertyChanged(() => UpperRangeChangeLimit);
            }
        }

        /// <summary>
        /// Each set marks the section modified, as OddOrEven does.
        /// </summary>
        public LowPassFrequency LowPassFrequency
        {
            get
            {
                return _lowPassFrequency;
            }
            set
            {
                _lowPassFrequency = value;
                RaisePropertyChanged(() => LowPassFrequency);
                MarkAsModified();
            }
        }
        public Dictionary<LowPassFrequency, string> LowPassFrequencyTable
        {
            get { return _lowPassFrequencyTable; }
            set
            {
                _lowPassFrequencyTable = value;
                RaisePropertyChanged(() => LowPassFrequencyTable);
            }
        }
        /// <summary>
        /// Replacing the editor does not mark the section modified.
        /// </summary>
        public IntegerUpDownViewModel SettleSamples
        {
            get
            { return _settleSamples; }
            set
            {
                _settleSamples = value;
                RaisePropertyChanged(() => SettleSamples);
            }
        }
    }
}
