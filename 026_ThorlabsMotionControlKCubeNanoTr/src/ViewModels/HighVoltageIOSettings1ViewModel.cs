namespace Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels
{
    using System.Collections.Generic;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericNanoTrakCLI;
    using Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters;
    using Thorlabs.MotionControl.GenericNanoTrakCLI.Settings;
    using IOBaseSettings = Thorlabs.MotionControl.GenericNanoTrakCLI.IOSettingsSettings;
    using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
    using Thorlabs.MotionControl.KCube.NanoTrakCLI;
    using Thorlabs.MotionControl.Tools.Common;

    /// <summary>
    ///  The K-Cube high voltage IO configuration View Model.
    /// </summary>
    /// <seealso cref="NanoTrakSettingsViewModel" />
    public class HighVoltageIOSettings1ViewModel : NanoTrakSettingsViewModel
    {
        #region Fields

        /// <summary>
        /// The feedback source table
        /// </summary>
        private Dictionary<HighVoltageIOSettingsSettings.FeedbackSources, string> _feedbackSourceTable;

        /// <summary>
        /// The power input unit table.
        /// </summary>
        private Dictionary< IOBaseSettings.PowerInputUnits, string> _powerInputUnitTable;

        /// <summary>
        /// The io1 unit table
        /// </summary>
        private Dictionary<HighVoltageIOSettingsSettings.IO1Units, string> _IO1UnitTable;

        /// <summary>
        /// The output calibration
        /// </summary>
        private DoubleUpDownViewModel _outputCalibration;

        /// <summary>
        /// The voltage calibration
        /// </summary>
        private DoubleUpDownViewModel _voltageCalibration;

        /// <summary>
        /// The power input unit to use.
        /// </summary>
        private IOBaseSettings.PowerInputUnits _powerInputUnits;

        /// <summary>
        /// The io1 unit to use.
        /// </summary>
        private HighVoltageIOSettingsSettings.IO1Units _IO1Unit;

        /// <summary>
        /// The io1 user unit to use.
        /// </summary>
        private string _IO1UserUnits;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HighVoltageIOSettings1ViewModel"/> class.
        /// </summary>
        /// <param name="owner">The owning view model.</param>
        public HighVoltageIOSettings1ViewModel(IEditableSource owner)
            : base(owner, false)
        {
            // Only two feedback sources are offered here, so the table is built by hand rather
            // than from every value of the enum; a source added to the enum will not appear in the
            // list unless it is added here.
            FeedbackSourceTable = new Dictionary<HighVoltageIOSettingsSettings.FeedbackSources, string>();
            FeedbackSourceTable.Add(HighVoltageIOSettingsSettings.FeedbackSources.External, EnumAttribute.GetStringValue(HighVoltageIOSettingsSettings.FeedbackSources.External));
            FeedbackSourceTable.Add(HighVoltageIOSettingsSettings.FeedbackSources.SumMinusDelta, EnumAttribute.GetStringValue(HighVoltageIOSettingsSettings.FeedbackSources.SumMinusDelta));

            // Unlike the feedback table, these tables list every value of their enum, each with
            // its descriptive text.
            PowerInputUnitTable = EnumAttribute.EnumDescriptions< IOBaseSettings.PowerInputUnits>();
            IO1UnitTable = EnumAttribute.EnumDescriptions<HighVoltageIOSettingsSettings.IO1Units>();

            // Starts as an empty string rather than null, so PutSettings never writes a null user
            // unit when no device settings have been loaded.
            IO1UserUnits = "";
        }

        #endregion

        /// <summary>
        /// Sets Settings values to be displayed.
        /// </summary>
        public override void GetSettings(INanoTrakDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // The section is marked invalid until the IO settings have been read in full; if the
            // cast fails or IOSettings is null, it stays invalid and the displayed values are left
            // unchanged.
            IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);

            var settings = deviceSettings as ThorlabsNanoTrakSettings;
            if (settings != null)
            {
                var ioSettings = settings.IOSettings;

                if (ioSettings != null)
                {
                    // Setters below call MarkAsModified; clearing _updateOwner while loading keeps
                    // the values read from the device from being reported to the owner as user
                    // edits.
                    _updateOwner = false;

                    // Both calibrations accept 0 to 10,000,000 in steps of 1, with no units or
                    // suffix shown.
                    OutputCalibration = new DoubleUpDownViewModel(_owner, ioSettings.OutputCalibration, 0, 10000000, 1, string.Empty, string.Empty);
                    VoltageCalibration = new DoubleUpDownViewModel(_owner, ioSettings.VoltageCalibration, 0, 10000000, 1, string.Empty, string.Empty);
                    PowerInputUnit = ioSettings.PowerInputUnit;

                    // A stored IO1 unit that is not a valid enum value is shown as Volts instead.
                    IO1Unit = ioSettings.IO1Unit.ValidateValue(HighVoltageIOSettingsSettings.IO1Units.Volts);
                    IO1UserUnits = ioSettings.IO1UserUnit;

                    // Restored only after every field has been loaded, so edits the user makes
                    // afterwards mark the owner as modified again.
                    _updateOwner = true;

                    // Updates whether it's using default or machine settings.
                    ActiveSettings = ioSettings.IsActiveSettings(settingsLoadOption);

                    // Not reached if IOSettings is null, so IsValid stays false for a device
                    // without IO settings.
                    IsValid = true;
                }
            }
        }

        /// <summary>
        /// Applies any settings changes to the underlying device.
        /// </summary>
        public override void PutSettings(INanoTrakDeviceSettings deviceSettings)
        {
            var settings = deviceSettings as ThorlabsNanoTrakSettings;

            if (settings != null)
            {
                var ioSettings = settings.IOSettings;

                if (ioSettings != null)
                {
                    // The up-down view models are created only in GetSettings; calling PutSettings
                    // before a successful GetSettings would dereference null fields here.
                    ioSettings.OutputCalibration = _outputCalibration.Value;
                    ioSettings.VoltageCalibration = _voltageCalibration.Value;
                    ioSettings.PowerInputUnit = _powerInputUnits;
                    ioSettings.IO1Unit = _IO1Unit;
                    ioSettings.IO1UserUnit = IO1UserUnits;
                }
            }
        }

        /// <summary>
        /// Gets or sets the feedback source table.
        /// </summary>
        public Dictionary<HighVoltageIOSettingsSettings.FeedbackSources, string> FeedbackSourceTable
        {
            get { return _feedbackSourceTable; }
            set { _feedbackSourceTable = value; RaisePropertyChanged(() => FeedbackSourceTable); }
        }

        /// <summary>
        /// Gets or sets the output calibration.
        /// </summary>
        /// <value>
        /// The output calibration.
        /// </value>
        public DoubleUpDownViewModel OutputCalibration
        {
            get { return _outputCalibration; }
            set { _outputCalibration = value; RaisePropertyChanged(() => OutputCalibration); MarkAsModified(); }
        }

        /// <summary>
        /// Gets or sets the voltage calibration.
        /// </summary>
        public DoubleUpDownViewModel VoltageCalibration
        {
            get { return _voltageCalibration; }
            set { _voltageCalibration = value; RaisePropertyChanged(() => VoltageCalibration); MarkAsModified(); }
        }

        /// <summary>
        /// Gets or sets the power input unit type.
        /// </summary>
        public IOBaseSettings.PowerInputUnits PowerInputUnit
        {
            get { return _powerInputUnits; }
            set
            {
                _powerInputUnits = value;
                RaisePropertyChanged(() => PowerInputUnit); 
                MarkAsModified();
            }
        }

        /// <summary>
        /// Gets or sets the power input unit table.
        /// </summary>
        public Dictionary<IOBaseSettings.PowerInputUnits, string> PowerInputUnitTable
        {
            get { return _powerInputUnitTable; }
            set { _powerInputUnitTable = value; RaisePropertyChanged(() => PowerInputUnitTable); }
        }

        /// <summary>
        /// Gets or sets the io1 unit type.
        /// </summary>
        public HighVoltageIOSettingsSettings.IO1Units IO1Unit
        {
            get { return _IO1Unit; }
            set
            {
                _IO1Unit = value;
                RaisePropertyChanged(() => IO1Unit);
                MarkAsModified();
            }
        }

        /// <summary>
        /// Gets or sets the io user units.
        /// </summary>
        /// <value>
        /// The io user units.
        /// </value>
        public string IO1UserUnits
        {
            get { return _IO1UserUnits; }
            set
            {
                _IO1UserUnits = value;
                RaisePropertyChanged(() => IO1UserUnits);
                MarkAsModified();
            }
        }

        /// <summary>
        /// Gets or sets the io1 unit table.
        /// </summary>
        public Dictionary<HighVoltageIOSettingsSettings.IO1Units, string> IO1UnitTable
        {
            get { return _IO1UnitTable; }
            set { _IO1UnitTable = value; RaisePropertyChanged(() => IO1UnitTable); }
        }
    }
}
