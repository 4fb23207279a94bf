/*
 * Presents the input/output section of a benchtop NanoTrak settings object for editing and writes
 * it back. GetSettings copies the stored feedback source, power input unit and SMA unit into
 * bindable enum properties. It also wraps the two calibration values in new DoubleUpDownViewModel
 * instances tied to _owner. PutSettings copies all five values back. GetSettings has to succeed
 * before PutSettings is used, because the calibration wrappers exist only after a successful load.
 */
namespace Thorlabs.MotionControl.Benchtop.NanoTrakUI.ViewModels
{
    using System.Collections.Generic;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericNanoTrakCLI;
    using IOBaseSettings = Thorlabs.MotionControl.GenericNanoTrakCLI.IOSettingsSettings;
    using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
    using Thorlabs.MotionControl.Tools.Common;

    public class IOSettingsViewModel : NanoTrakSettingsViewModel
    {
        #region Constructors

        public IOSettingsViewModel(IEditableSource owner) : base(owner, false)
        {
            // The tables map each enum value to its description text from EnumAttribute and are
            // built once per instance.
            FeedbackSourceTable = EnumAttribute.EnumDescriptions<IOSettingsSettings.FeedbackSources>();
            PowerInputUnitTable = EnumAttribute.EnumDescriptions<IOBaseSettings.PowerInputUnits>();
            SmaUnitTable = EnumAttribute.EnumDescriptions<IOSettingsSettings.SMAUnits>();
        }
        #endregion

        #region Public Methods

        public override void GetSettings(INanoTrakDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid is cleared first, so a non-benchtop settings object or a missing IOSettings
            // section leaves it false. It turns true only at the end of a complete load.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            Benchtop.NanoTrakCLI.ThorlabsNanoTrakSettings deviceConfiguration = deviceSettings as Benchtop.NanoTrakCLI.ThorlabsNanoTrakSettings;
            if (deviceConfiguration != null)
            {
                IOSettingsSettings ioSettings = deviceConfiguration.IOSettings;

                if (ioSettings != null)
                {
                    // _updateOwner is false only while the loaded values go through the setters,
                    // each of which calls MarkAsModified.
                    _updateOwner = false;
                    // The stored InputSource goes through EnumAttribute.ValidateValue with TIA as
                    // the fallback argument, and PowerInputUnit likewise with Amps. SmaUnit is
                    // copied directly without that step.
                    FeedbackSource =  EnumAttribute.ValidateValue(ioSettings.InputSource, IOSettingsSettings.FeedbackSources.TIA);
                    // A new DoubleUpDownViewModel replaces the previous one on each load, and
                    // bindings pick it up through the OutputCalibration change notification. The
                    // wrapper receives _owner directly, so edits made inside it do not pass
                    // through this class's setter.
                    OutputCalibration = new DoubleUpDownViewModel(_owner, ioSettings.OutputCalibration, 0.0, 1.0e7, 1.0, "", "");
                    VoltageCalibration = new DoubleUpDownViewModel(_owner, ioSettings.VoltageCalibration, 0.0, 1.0e7, 1.0, "", "");
                    PowerInputUnit = EnumAttribute.ValidateValue(ioSettings.PowerInputUnit, IOBaseSettings.PowerInputUnits.Amps);
                    SmaUnit = ioSettings.SMAUnit;
                    _updateOwner = true;

                    ActiveSettings = ioSettings.IsActiveSettings(settingsLoadOption);
                    IsValid = true;
                }
            }
        }

        public override void PutSettings(INanoTrakDeviceSettings deviceSettings)
        {
            Benchtop.NanoTrakCLI.ThorlabsNanoTrakSettings deviceConfiguration = deviceSettings as Benchtop.NanoTrakCLI.ThorlabsNanoTrakSettings;
            if (deviceConfiguration != null)
            {
                IOSettingsSettings ioSettings = deviceConfiguration.IOSettings;

                if (ioSettings != null)
                {
                    // Reads the backing fields instead of the properties. The values are the same,
                    // because the getters return those fields unchanged.
                    ioSettings.InputSource = _feedbackSource;
                    // _outputCalibration and _voltageCalibration stay null until GetSettings has
                    // loaded an IOSettings section. Calling PutSettings before that throws
                    // NullReferenceException here.
                    ioSettings.OutputCalibration = _outputCalibration.Value;
                    ioSettings.VoltageCalibration = _voltageCalibration.Value;
                    ioSettings.PowerInputUnit = _powerInputUnits;
                    ioSettings.SMAUnit = _smaUnit;
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Each enum setter raises PropertyChanged and then calls MarkAsModified on every
        /// assignment, including the assignments made during GetSettings.
        /// </summary>
        public IOSettingsSettings.FeedbackSources FeedbackSource
        {
            get
            {
                return _feedbackSource;
            }
            set
            {
                _feedbackSource = value;
                RaisePropertyChanged(() => FeedbackSource);
                MarkAsModified();
            }
        }

        public Dictionary<IOSettingsSettings.FeedbackSources, string> FeedbackSourceTable
        {
            get
            {
                return _feedbackSourceTable;
            }
            set
            {
                _feedbackSourceTable = value;
                RaisePropertyChanged(() => FeedbackSourceTable);
            }
        }

        /// <summary>
        /// Assigning a new wrapper raises PropertyChanged and calls MarkAsModified. Changing the
        /// Value of the existing wrapper does not reach this setter.
        /// </summary>
        public DoubleUpDownViewModel OutputCalibration
        {
            get
            {
                return _outputCalibration;
            }
            set
            {
                _outputCalibration = value;
                RaisePropertyChanged(() => OutputCalibration);
                MarkAsModified();
            }
        }

        public DoubleUpDownViewModel VoltageCalibration
        {
            get
            {
                return _voltageCalibration;
            }
            set
            {
                _voltageCalibration = value;
                RaisePropertyChanged(() => VoltageCalibration);
                MarkAsModified();
            }
        }

        public IOBaseSettings.PowerInputUnits PowerInputUnit
        {
            get
            {
                return _powerInputUnits;
            }
            set
            {
                _powerInputUnits = value;
                RaisePropertyChanged(() => PowerInputUnit);
                MarkAsModified();
            }
        }

        /// <summary>
        /// Table properties notify when replaced but, unlike the selection properties, never call
        /// MarkAsModified.
        /// </summary>
        public Dictionary<IOBaseSettings.PowerInputUnits, string> PowerInputUnitTable
        {
            get
            {
                return _powerInputUnitTable;
            }
            set
            {
                _powerInputUnitTable = value;
                RaisePropertyChanged(() => PowerInputUnitTable);
            }
        }

        public IOSettingsSettings.SMAUnits SmaUnit
        {
            get
            {
                return _smaUnit;
            }
            set
            {
                _smaUnit = value;
                RaisePropertyChanged(() => SmaUnit);
                MarkAsModified();
            }
        }

        public Dictionary<IOSettingsSettings.SMAUnits, string> SmaUnitTable
        {
            get
            {
                return _smaUnitTable;
            }
            set
            {
                _smaUnitTable = value;
                RaisePropertyChanged(() => SmaUnitTable);
            }
        }
        #endregion

        #region Fields

        private Dictionary<IOSettingsSettings.FeedbackSources, string> _feedbackSourceTable;
        private Dictionary<IOBaseSettings.PowerInputUnits, string> _powerInputUnitTable;
        private Dictionary<IOSettingsSettings.SMAUnits, string> _smaUnitTable;
        private IOSettingsSettings.FeedbackSources _feedbackSource;
        private DoubleUpDownViewModel _outputCalibration;
        private DoubleUpDownViewModel _voltageCalibration;
        private IOBaseSettings.PowerInputUnits _powerInputUnits;
        private IOSettingsSettings.SMAUnits _smaUnit;
        #endregion
    }
}
