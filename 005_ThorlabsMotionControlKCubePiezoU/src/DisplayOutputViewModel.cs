/*
 * Shows the piezo's current output as text for a display control, switching between voltage and
 * position readings and building the shown string from the active mode's format and units. The
 * constructor starts in Position, adds Voltage to the permitted modes and then switches to Voltage
 * through ShowVoltage. The setters for the value, the mode and the maximum position raise change
 * notifications for the derived properties, such as Display, DisplayTooltip and the toggles, so
 * bound views re-read them. SetMaxPosition decides whether Position readings are scaled from
 * percent.
 */
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using static Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.PiezoUI.ViewModels
{
    public sealed class DisplayOutputViewModel : DisplayOutputBaseViewModel
    {
        public DisplayOutputViewModel(ConnectionState connectionState) : base(connectionState, ControlDisplayModes.Position)
        {
            SetPermittedModes(ControlDisplayModes.Voltage);
            ShowVoltage = true;
        }

        #region Methods

        /// <summary>
        /// Refreshes every derived property after the base class updates, since Display,
        /// DisplayTooltip and the mode flags are computed and never stored.
        /// </summary>
        public override void UpdateDisplay()
        {
            base.UpdateDisplay();

            RaisePropertyChanged(() => CurrentValue);
            RaisePropertyChanged(() => Display);
            RaisePropertyChanged(() => DisplayTooltip);
            RaisePropertyChanged(() => ShowTravel);
            RaisePropertyChanged(() => ShowVoltage);
            RaisePropertyChanged(() => CanShowTravel);
        }

        #endregion

        #region Properties

        public decimal CurrentValue
        {
            get { return _currentMode.CurrentValue; }
            set
            {
                _currentMode.CurrentValue = value;
                RaisePropertyChanged(() => CurrentValue);
                RaisePropertyChanged(() => Display);
                RaisePropertyChanged(() => DisplayTooltip);
            }
        }

        public decimal MaxPosition { get; private set; }

        /// <summary>
        /// A maxPosition above zero switches Position readings to scaled values and the toggle text
        /// to "μm" and "Position". Zero or less keeps "%" and "% Travel".
        /// </summary>
        public void SetMaxPosition(decimal maxPosition)
        {
            MaxPosition = maxPosition;
            UpdateDisplay();
            RaisePropertyChanged(() => PositionToggleTextShort);
            RaisePropertyChanged(() => PositionToggleTextLong);
        }

        public string PositionToggleTextShort
        {
            get { return MaxPosition > 0 ? "μm" : "%"; }
        }

        public string PositionToggleTextLong
        {
            get { return MaxPosition > 0 ? "Position" : "% Travel"; }
        }

        /// <summary>
        /// Writes a value into one mode's stored data without changing the active mode. Modes
        /// absent from the permitted collection are ignored.
        /// </summary>
        public void SetModeData(ControlDisplayModes mode, decimal value)
        {
            if (!_permittedModesCollection.ContainsKey(mode))
                return;

            _modeData[mode].CurrentValue = value;
            RaisePropertyChanged(() => CurrentValue);
            RaisePropertyChanged(() => Display);
            RaisePropertyChanged(() => DisplayTooltip);
        }

        public string Display
        {
            get
            {
                if (!State.Connected)
                    return State.ConnectionText;

                // Display as percentage if set and in travel mode.
                if (Mode == ControlDisplayModes.Position && MaxPosition > 0)
                {
                    // CurrentValue is taken as a percentage of MaxPosition: 50 with MaxPosition 20
                    // gives 10, formatted with the Percentage entry's format and units.
                    var value = CurrentValue * MaxPosition / 100;
                    return value.ToString(_modeData[ControlDisplayModes.Percentage].DisplayFormat) + _modeData[ControlDisplayModes.Percentage].ShortDisplayUnits;
                }
                return CurrentValue.ToString(_currentMode.DisplayFormat) + _currentMode.ShortDisplayUnits;
            }
        }

        public string DisplayTooltip
        {
            get
            {
                if (!State.Connected)
                    return State.ConnectionText;

                // Display as percentage if set and in travel mode.
                if (Mode == ControlDisplayModes.Position && MaxPosition>0)
                {
                    return _modeData[ControlDisplayModes.Percentage].TooltipTitle + Display;
                }

                return _currentMode.TooltipTitle + Display;
            }
        }

        public bool ShowVoltage
        {
            get { return Mode == ControlDisplayModes.Voltage; }
            // Setting false leaves the mode unchanged but still refreshes the display; ShowTravel
            // behaves the same way.
            set
            {
                if (value)
                    Mode = ControlDisplayModes.Voltage;

                UpdateDisplay();
            }
        }

        public bool ShowTravel
        {
            get {return Mode == ControlDisplayModes.Position;}
            set
            {
                if (value)
                    Mode = ControlDisplayModes.Position;

                UpdateDisplay();
            }
        }

        public bool CanShowTravel
        {
            get { return PermittedModes.HasFlag(ControlDisplayModes.Position); }
        }

        #endregion
    }
}
