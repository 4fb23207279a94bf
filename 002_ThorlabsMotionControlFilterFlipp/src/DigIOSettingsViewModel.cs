/*
 * Edits the settings of the flipper's two digital I/O pins. The abstract base holds the operating
 * mode, signal mode and pulse width. The pin 1 and pin 2 subclasses copy those values to and from
 * the matching IO1 or IO2 fields of the device's FilterFlipper settings. Setting the operating
 * mode decides whether the pin acts as an input. That choice swaps the list of signal modes
 * offered and coerces the selected signal mode into it, so GetSettings must assign OperatingMode
 * before SignalMode, and PutSettings relies on GetSettings having built the pulse width model.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.FilterFlipperCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.FilterFlipperUI.ViewModels
{
    /// <summary>
    /// Settings for digital I/O pin 2
    /// </summary>
    public class DigIO2SettingsViewModel : DigIOSettingsViewModel
    {
        public DigIO2SettingsViewModel(IEditableSource owner) : base(owner)
        {
            Title = "Digital I/O Pin 2";
        }

        public override void GetSettings(IFilterFlipperDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Starts invalid so that the pin stays invalid if the device has no FilterFlipper
            // section; ConfigSettingsViewModel then skips it in PutSettings and marks the page tab
            // invalid.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            // get the current settings
            FilterFlipperSettings settings = deviceSettings.FilterFlipper;

            // update value
            if (settings != null)
            {
                // The loaded values are assigned while _updateOwner is false, and it is set back
                // to true only after all three are in place.
                _updateOwner = false;
                // OperatingMode goes first because its setter sets InputMode, which on the first
                // load builds SignalModesTable, so ValidateSignalMode on the next line has a table
                // to check against.
                OperatingMode = settings.IO2OperatingMode.ValidateValue(FilterFlipperSettings.FFOperatingModes.MinToMax);
                SignalMode = ValidateSignalMode(settings.IO2SignalMode);
                // A new up-down model replaces the previous one on every load, seeded with the
                // device's pin 2 pulse width.
                PulseWidth = new IntegerUpDownViewModel(_owner, (int)settings.IO2PulseWidth, 10, 100000, 1, "", "");
                _updateOwner = true;
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }
        /// <summary>
        /// Writes the three pin 2 fields back. _pulseWidth is only created by GetSettings, so this
        /// relies on an earlier load having found FilterFlipper settings, which the IsValid check
        /// in ConfigSettingsViewModel ensures.
        /// </summary>
        public override void PutSettings(IFilterFlipperDeviceSettings deviceSettings)
        {
            // get the current settings structure
            FilterFlipperSettings settings = deviceSettings.FilterFlipper;
            if (settings != null)
            {
                settings.IO2OperatingMode = OperatingMode;
                settings.IO2SignalMode = SignalMode;
                settings.IO2PulseWidth = (uint)_pulseWidth.Value;
            }
        }
    }

    public class DigIO1SettingsViewModel : DigIOSettingsViewModel
    {
        public DigIO1SettingsViewModel(IEditableSource owner) : base(owner)
        {
            Title = "Digital I/O Pin 1";
        }
        public override void GetSettings(IFilterFlipperDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            // get the current settings
            FilterFlipperSettings settings = deviceSettings.FilterFlipper;

            // update value
            if (settings != null)
            {
                // Same order as pin 2: OperatingMode before SignalMode, so the signal mode table
                // exists and matches the pin's direction.
                _updateOwner = false;
                OperatingMode = settings.IO1OperatingMode.ValidateValue(FilterFlipperSettings.FFOperatingModes.MinToMax);
                SignalMode = ValidateSignalMode(settings.IO1SignalMode);
                PulseWidth = new IntegerUpDownViewModel(_owner, (int)settings.IO1PulseWidth, 10, 100000, 1, "", "");
                _updateOwner = true;
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }
        /// <summary>
        /// Like pin 2, this needs a prior successful GetSettings, because _pulseWidth is only
        /// created there.
        /// </summary>
        public override void PutSettings(IFilterFlipperDeviceSettings deviceSettings)
        {
            // get the current settings structure
            FilterFlipperSettings settings = deviceSettings.FilterFlipper;
            if (settings != null)
            {
                settings.IO1OperatingMode = OperatingMode;
                settings.IO1SignalMode = SignalMode;
                settings.IO1PulseWidth = (uint)_pulseWidth.Value;
            }
        }
    }

    /// <summary>
    /// Shared state for one digital I/O pin; the subclasses choose whether the IO1 or IO2 fields
    /// feed it.
    /// </summary>
    public abstract class DigIOSettingsViewModel : FilterFlipperSettingsViewModel
    {
        #region Fields

        protected FilterFlipperSettings.FFSignalModes _signalMode;
        protected FilterFlipperSettings.FFOperatingModes _operatingModes;
        protected IntegerUpDownViewModel _pulseWidth;

        private Dictionary<FilterFlipperSettings.FFSignalModes, string> _signalModesTable;
        private Dictionary<FilterFlipperSettings.FFOperatingModes, string> _operatingModesTable;

        private string _title;

        private bool _inputMode;

        /// <summary>
        /// Signal modes offered when the pin is an input: TTL edges and momentary push buttons.
        /// </summary>
        List<FilterFlipperSettings.FFSignalModes> _inputSignalModesTable = new List<FilterFlipperSettings.FFSignalModes>()
        {
            FilterFlipperSettings.FFSignalModes.TTL_Lo_to_Hi,
            FilterFlipperSettings.FFSignalModes.TTL_Hi_to_Lo,
            FilterFlipperSettings.FFSignalModes.Momentary_Push_Button_Low,
            FilterFlipperSettings.FFSignalModes.Momentary_Push_Button_High
        };
        /// <summary>
        /// Signal modes offered when the pin is an output: busy levels per flipper position.
        /// </summary>
        List<FilterFlipperSettings.FFSignalModes> _outputSignalModesTable = new List<FilterFlipperSettings.FFSignalModes>()
        {
            FilterFlipperSettings.FFSignalModes.Busy_Low_Position_1,
            FilterFlipperSettings.FFSignalModes.Busy_Low_Position_2,
            FilterFlipperSettings.FFSignalModes.Busy_High_Position_1,
            FilterFlipperSettings.FFSignalModes.Busy_High_Position_2,
        };
        #endregion

        #region Protected
        protected DigIOSettingsViewModel(IEditableSource owner) : base(owner)
        {
            // Only the operating mode table is filled here; SignalModesTable stays null until the
            // first OperatingMode assignment triggers InputMode.
            OperatingModesTable = EnumAttribute.EnumDescriptions<FilterFlipperSettings.FFOperatingModes>();
        }

        #endregion

        #region Properties
        /// <summary>
        /// A dictionary enumeration of the SignalMode
        /// </summary>
        public Dictionary<FilterFlipperSettings.FFSignalModes, string> SignalModesTable
        {
            get { return _signalModesTable; }
            set
            {
                _signalModesTable = value;
                RaisePropertyChanged(() => SignalModesTable);
            }
        }

        /// <summary>
        /// Selects the signal mode for the IO pin
        /// </summary>
        public FilterFlipperSettings.FFSignalModes SignalMode
        {
            get { return _signalMode; }
            set
            {
                _signalMode = value;
                RaisePropertyChanged(() => SignalMode);
                MarkAsModified();
            }
        }

        /// <summary>
        /// A dictionary enumeration of the OperatingModes
        /// </summary>
        public Dictionary<FilterFlipperSettings.FFOperatingModes, string> OperatingModesTable
        {
            get { return _operatingModesTable; }
            set
            {
                _operatingModesTable = value;
                RaisePropertyChanged(() => OperatingModesTable);
            }
        }

        /// <summary>
        /// Operating Modes for a Digital I/O pin (select which operation to perform)
        /// </summary>
        public FilterFlipperSettings.FFOperatingModes OperatingMode
        {
            get { return _operatingModes; }
            set
            {
                _operatingModes = value;
                RaisePropertyChanged(() => OperatingMode);
                MarkAsModified();
                // Only TogglePositions and JogOneStepFwd make the pin an input; every other
                // operating mode selects the output signal list.
                InputMode = ((_operatingModes == FilterFlipperSettings.FFOperatingModes.TogglePositions) ||
                            (_operatingModes == FilterFlipperSettings.FFOperatingModes.JogOneStepFwd));
            }
        }

        public bool InputMode
        {
            get { return _inputMode; }
            set
            {
                // Rebuilds when the direction changes, and also on the first call while
                // SignalModesTable is still null, even if the value equals the default false.
                if( _inputMode != value || SignalModesTable == null)
                {
                    _inputMode = value;
                    RaisePropertyChanged(() => InputMode);
                    // The old mode is read before the table is swapped so it can be kept if still
                    // allowed. For example, switching from an output mode to TogglePositions with
                    // Busy_Low_Position_1 selected gives a table without that key, so SignalMode
                    // falls back to the table's first key.
                    var oldValue = SignalMode;
                    SignalModesTable = InputMode ? _inputSignalModesTable.ToDictionary(item => item, item => item.GetStringValue())
                                                 : _outputSignalModesTable.ToDictionary(item => item, item => item.GetStringValue());
                    SignalMode = ValidateSignalMode(oldValue);
                }
            }
        }

        /// <summary>
        /// Needs SignalModesTable to be non-null. Returns the given mode if the table offers it,
        /// otherwise the table's first key.
        /// </summary>
        protected FilterFlipperSettings.FFSignalModes ValidateSignalMode(FilterFlipperSettings.FFSignalModes signalMode)
        {
            if (!SignalModesTable.ContainsKey(signalMode))
            {
                return SignalModesTable.Keys.First();
            }
            return signalMode;
        }


        public IntegerUpDownViewModel PulseWidth
        {
            get { return _pulseWidth; }
            set
            {
                _pulseWidth = value;
                RaisePropertyChanged(() => PulseWidth);
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        #endregion
    }
}
