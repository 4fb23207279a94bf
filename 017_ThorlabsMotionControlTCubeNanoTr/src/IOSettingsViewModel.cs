/*
 * Presents the NanoTrak cube's input/output settings as bindable values for an editor. GetSettings
 * copies the IOSettings section of a ThorlabsNanoTrakSettings object into the properties, and
 * PutSettings writes the backing fields back into the same section. A load must therefore come
 * before a save, so that the calibration objects exist. Each value setter raises a change
 * notification and calls MarkAsModified, while the lookup-table setters only raise notifications.
 * The tables pair enum members with display strings and are filled once in the constructor.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using IOBaseSettings = Thorlabs.MotionControl.GenericNanoTrakCLI.IOSettingsSettings;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
using Thorlabs.MotionControl.TCube.NanoTrakCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.TCube.NanoTrakUI.ViewModels
{
    public class IOSettingsViewModel : NanoTrakSettingsViewModel
    {
        #region Fields

        /// <summary>
        /// These lookup tables map enum members to display text. Only the feedback source table is
        /// written by hand; the other four are built from EnumAttribute descriptions.
        /// </summary>
        private Dictionary<IOSettingsSettings.FeedbackSources, string> _feedbackSourceTable;
        private Dictionary<IOSettings.VoltageRanges, string> _voltageRangeTable;
        private Dictionary<IOSettings.OutputRoutings, string> _outputRoutingTable;
        private Dictionary<IOBaseSettings.PowerInputUnits, string> _powerInputUnitTable;
        private Dictionary<IOSettingsSettings.SMAUnits, string> _smaUnitTable;
        /// <summary>
        /// These are the backing fields for the editable values, and PutSettings reads them
        /// directly rather than through the properties.
        /// </summary>
        private IOSettingsSettings.FeedbackSources _feedbackSource;
        private IOSettings.VoltageRanges _voltageRange;
        /// <summary>
        /// The calibration editors are replaced with new instances on each successful GetSettings
        /// and stay null until the first one.
        /// </summary>
        private DoubleUpDownViewModel _outputCalibration;
        private DoubleUpDownViewModel _voltageCalibration;
        private IOSettings.OutputRoutings _outputRouting;
        private IOBaseSettings.PowerInputUnits _powerInputUnits;
        private IOSettingsSettings.SMAUnits _smaUnit;

        #endregion Fields

        #region Constructors

        public IOSettingsViewModel(IEditableSource owner)
            : base(owner, false)
        {
            // This table holds exactly two entries: Undefined with its attribute string, and
            // BNC_10V with a literal label. A picker bound to it offers only those two sources.
            FeedbackSourceTable = new Dictionary<IOSettingsSettings.FeedbackSources, string>
                                  {
                                      {
                                          IOSettingsSettings.FeedbackSources.Undefined,
                                          EnumAttribute.GetStringValue(IOSettingsSettings.FeedbackSources.Undefined)
                                          },
                                      {IOSettingsSettings.FeedbackSources.BNC_10V, "10v SMA"}
                                  };

            // Each of these tables is built by EnumAttribute.EnumDescriptions for the whole enum
            // type, keyed by enum member.
            VoltageRangeTable = EnumAttribute.EnumDescriptions<IOSettings.VoltageRanges>();
            OutputRoutingTable = EnumAttribute.EnumDescriptions<IOSettings.OutputRoutings>();
            PowerInputUnitTable = EnumAttribute.EnumDescriptions<IOBaseSettings.PowerInputUnits>();
            SmaUnitTable = EnumAttribute.EnumDescriptions<IOSettingsSettings.SMAUnits>();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Every value setter stores the value, notifies, then calls MarkAsModified. There is no
        /// equality check, so assigning the same value again still marks the settings as modified.
        /// </summary>
        public IOSettingsSettings.FeedbackSources FeedbackSource
        {
            get { return _feedbackSource; }
            set
            {
                _feedbackSource = value;
                RaisePropertyChanged(() => FeedbackSource);
                MarkAsModified();
            }
        }

        /// <summary>
        /// Table setters notify but do not call MarkAsModified, so replacing a table does not count
        /// as an edit.
        /// </summary>
        public Dictionary<IOSettingsSettings.FeedbackSources, string> FeedbackSourceTable
        {
            get { return _feedbackSourceTable; }
            set
            {
                _feedbackSourceTable = value;
                RaisePropertyChanged(() => FeedbackSourceTable);
            }
        }

        public DoubleUpDownViewModel OutputCalibration
        {
            get { return _outputCalibration; }
            set
            {
                _outputCalibration = value;
                RaisePropertyChanged(() => OutputCalibration);
                MarkAsModified();
            }
        }

        public DoubleUpDownViewModel VoltageCalibration
        {
            get { return _voltageCalibration; }
            set
            {
                _voltageCalibration = value;
                RaisePropertyChanged(() => VoltageCalibration);
                MarkAsModified();
            }
        }

        public IOSettings.VoltageRanges VoltageRange
        {
            get { return _voltageRange; }
            set
            {
                _voltageRange = value;
                RaisePropertyChanged(() => VoltageRange);
                MarkAsModified();
            }
        }

        public Dictionary<IOSettings.VoltageRanges, string> VoltageRangeTable
        {
            get { return _voltageRangeTable; }
            set
            {
                _voltageRangeTable = value;
                RaisePropertyChanged(() => VoltageRangeTable);
            }
        }

        public IOSettings.OutputRoutings OutputRouting
        {
            get { return _outputRouting; }
            set
            {
                _outputRouting = value;
                RaisePropertyChanged(() => OutputRouting);
                MarkAsModified();
            }
        }

        public Dictionary<IOSettings.OutputRoutings, string> OutputRoutingTable
        {
            get { return _outputRoutingTable; }
            set
            {
                _outputRoutingTable = value;
                RaisePropertyChanged(() => OutputRoutingTable);
            }
        }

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

        public Dictionary<IOBaseSettings.PowerInputUnits, string> PowerInputUnitTable
        {
            get { return _powerInputUnitTable; }
            set
            {
                _powerInputUnitTable = value;
                RaisePropertyChanged(() => PowerInputUnitTable);
            }
        }

        public IOSettingsSettings.SMAUnits SmaUnit
        {
            get { return _smaUnit; }
            set
            {
                _smaUnit = value;
                RaisePropertyChanged(() => SmaUnit);
                MarkAsModified();
            }
        }

        public Dictionary<IOSettingsSettings.SMAUnits, string> SmaUnitTable
        {
            get { return _smaUnitTable; }
            set
            {
                _smaUnitTable = value;
                RaisePropertyChanged(() => SmaUnitTable);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// IsValid is cleared before the base load and is set true here only after the IOSettings
        /// section has been read. This method does not set it when deviceSettings is another type
        /// or the section is null.
        /// </summary>
        public override void GetSettings(INanoTrakDeviceSettings deviceSettings, DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);

            // Only ThorlabsNanoTrakSettings carry the IOSettings section. For any other
            // INanoTrakDeviceSettings, these properties keep their previous values.
            if (deviceSettings is ThorlabsNanoTrakSettings)
            {
                IOSettingsSettings settings = ((ThorlabsNanoTrakSettings)deviceSettings).IOSettings;
                if (settings != null)
                {
                    // Each setter below calls MarkAsModified. _updateOwner stays false for the
                    // whole batch and returns to true only after the last assignment, before
                    // ActiveSettings and IsValid are set.
                    _updateOwner = false;
                    // Each enum read here goes through EnumAttribute.ValidateValue together with a
                    // second member of the same enum: Undefined here, then Range_10v, SMAOnly and
                    // Voltage below.
                    FeedbackSource =
                        EnumAttribute.ValidateValue(settings.InputSource, IOSettingsSettings.FeedbackSources.Undefined);
                    // Fresh editors are built from the stored calibration values, using the same
                    // numeric arguments for output calibration and voltage calibration.
                    OutputCalibration = new DoubleUpDownViewModel(_owner, settings.OutputCalibration, 0, 1e7, 1, "");
                    VoltageCalibration = new DoubleUpDownViewModel(_owner, settings.VoltageCalibration, 0, 1e7, 1, "");
                    VoltageRange = EnumAttribute.ValidateValue(settings.OutputRange, IOSettings.VoltageRanges.Range_10v);
                    OutputRouting = EnumAttribute.ValidateValue(settings.OutputRouting, IOSettings.OutputRoutings.SMAOnly);
                    // This is the only enum copied without ValidateValue, so the stored value is
                    // shown as is.
                    PowerInputUnit = settings.PowerInputUnit;
                    SmaUnit = EnumAttribute.ValidateValue(settings.SMAUnit, IOSettingsSettings.SMAUnits.Voltage);

                    _updateOwner = true;

                    // ActiveSettings is taken from the section itself and depends on the load
                    // option passed in.
                    ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                    IsValid = true;
                }
            }
        }

        /// <summary>
        /// Writes the backing fields into the IOSettings section, using the same type and null
        /// checks as GetSettings. The calibration editors are null until GetSettings has succeeded,
        /// so a load must come first.
        /// </summary>
        public override void PutSettings(INanoTrakDeviceSettings deviceSettings)
        {
            if (deviceSettings is ThorlabsNanoTrakSettings)
            {
                IOSettingsSettings settings = ((ThorlabsNanoTrakSettings)deviceSettings).IOSettings;
                if (settings != null)
                {
                    settings.InputSource = _feedbackSource;
                    settings.OutputCalibration = _outputCalibration.Value;
                    settings.VoltageCalibration = _voltageCalibration.Value;
                    settings.OutputRange = _voltageRange;
                    settings.OutputRouting = _outputRouting;
                    settings.PowerInputUnit = _powerInputUnits;
                    settings.SMAUnit = _smaUnit;
                }
            }
        }

        #endregion Methods
    }
}
