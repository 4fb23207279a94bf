using System;

using Thorlabs.MotionControl.DeviceManagerUI.Models;
using static Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels;

namespace Thorlabs.MotionControl.Benchtop.PiezoUI.ViewModels
{
    /// <summary>
    /// The DisplayOutputPanelViewModel contains the logic for displaying axis information.
    /// </summary>
    public sealed class DisplayOutputViewModel : DisplayOutputBaseViewModel
    {
        #region Fields

        /// <summary>
        /// Force mode overrides voltage and position: while this is set, Display and DisplayTooltip
        /// show only the calibrated force.
        /// </summary>
        private bool _forceEnabled;
        private decimal _forceOffset;
        /// <summary>
        /// Defaults used until SetForceCalibrationMode and UpdateMaxTravel supply device values; a
        /// max travel of 1 keeps the force division defined.
        /// </summary>
        private decimal _forceCalib = 30;
        private decimal _maxTravel = 1;

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of the DisplayOutputViewModel class object.
        /// </summary>
        public DisplayOutputViewModel(ConnectionState connectionState)
            : base(connectionState, ControlDisplayModes.PositionOutput)
        {
            // Voltage is added to the permitted modes alongside the PositionOutput mode given to
            // the base class, and the panel starts on voltage.
            SetPermittedModes(ControlDisplayModes.Voltage);
            ShowVoltage = true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the axis information display.
        /// NOTE: the update is called only when the caller (GUI model) is already handling the dispatcher invocation.
        /// </summary>
        public override void UpdateDisplay()
        {
            base.UpdateDisplay();
            RaisePropertyChanged(() => Display);
            RaisePropertyChanged(() => DisplayTooltip);
            RaisePropertyChanged(() => ShowPosition);
            RaisePropertyChanged(() => ShowVoltage);
            RaisePropertyChanged(() => CanShowPosition);
            RaisePropertyChanged(() => CanShowForce);
            RaisePropertyChanged(() => CanShowVoltage);
            RaisePropertyChanged(() => MaxForce);
        }

        public void ZeroForce()
        {
            if (CanShowForce)
            {
                // The position reading is the force source, so the current position becomes the
                // zero point: a reading of 12.5 gives an offset of 12.5 and the force then reads 0
                // N.
                ModeData position = _modeData[ControlDisplayModes.PositionOutput];
                _forceOffset = position.CurrentValue;
                UpdateDisplay(); // if a new offset has been chosen manually, we must update the display
            }
        }

        public void UpdateMaxTravel(decimal maxTravel)
        {
            _maxTravel = maxTravel;
            UpdateDisplay();
        }

        public void SetForceCalibrationMode(bool forceEnabled, decimal forceCalib)
        {
            _forceEnabled = forceEnabled;
            _forceCalib = forceCalib;
            // Force values are derived from the position reading, so enabling force switches the
            // mode to position when position is permitted and not already shown.
            if (_forceEnabled && !ShowPosition && PermittedModes.HasFlag(ControlDisplayModes.PositionOutput))
            {
                ShowPosition = true;
            }
            UpdateDisplay();
        }

        /// <summary>
        /// Provides new values for a given display mode. The values are fed to the appropriate UI element display.
        /// </summary>
        /// <param name="mode">Display mode being applied.</param>
        /// <param name="value">Value atr he display mode for the element on the UI.</param>
        public void SetModeData(ControlDisplayModes mode, decimal value)
        {
            // Values for modes that are not permitted are ignored so that _modeData is only
            // indexed for modes it holds.
            if (_permittedModesCollection.ContainsKey(mode))
            {
                _modeData[mode].CurrentValue = value;
                RaisePropertyChanged(() => Display);
                RaisePropertyChanged(() => DisplayTooltip);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The string version of the current value of the display.
        /// </summary>
        public string Display
        {
            get
            {
                // While disconnected the connection text is shown instead of stale values.
                if (!State.Connected)
                    return State.ConnectionText;

                string text = "";

                if (CanShowForce)
                {
                    ModeData position = _modeData[ControlDisplayModes.PositionOutput];
                    // Force = (position - offset) * calib / maxTravel; with position 15, offset 5,
                    // calib 30 and maxTravel 20 this gives 15 N. A max travel of zero or below
                    // would divide by zero or give a meaningless value, so dashes are shown
                    // instead.
                    if (_maxTravel > 0)
                    {
                        text = ((position.CurrentValue - _forceOffset) * _forceCalib / _maxTravel).ToString(position.DisplayFormat) + "N";
                    }
                    else
                    {
                        text = "----";
                    }
                    // Returning here keeps the force reading from being joined with a position
                    // value.
                    return text;
                }
                else if (ShowVoltage)
                {
                    ModeData voltage = _modeData[ControlDisplayModes.Voltage];
                    text += voltage.CurrentValue.ToString(voltage.DisplayFormat) + voltage.ShortDisplayUnits;
                }
                // Not chained with the voltage branch, so if both flags were true the result reads
                // "voltage/position".
                if (ShowPosition)
                {
                    if (!String.IsNullOrEmpty(text))
                        text += "/";

                    ModeData position = _modeData[ControlDisplayModes.PositionOutput];
                    text += position.CurrentValue.ToString(position.DisplayFormat) + position.ShortDisplayUnits;
                }
                return text;
            }
        }

        /// <summary>
        /// The string version of the current value of the display tooltip.
        /// </summary>
        public string DisplayTooltip
        {
            get
            {
                if (!State.Connected)
                    return State.ConnectionText;

                string text = "";

                if (CanShowForce)
                {
                    ModeData position = _modeData[ControlDisplayModes.PositionOutput];
                    // Same force formula and zero guard as Display, so the tooltip and the display
                    // agree.
                    if (_maxTravel > 0)
                    {
                        decimal force = (position.CurrentValue - _forceOffset) * _forceCalib / _maxTravel;
                        text = "Force: " + force.ToString(position.DisplayFormat) + "N";
                    }
                    else
                    {
                        text = "----";
                    }
                    return text;
                }
                else if (ShowVoltage)
                {
                    ModeData voltage = _modeData[ControlDisplayModes.Voltage];
                    text += voltage.TooltipTitle + voltage.CurrentValue.ToString(voltage.DisplayFormat) + voltage.DisplayUnits;
                }
                if (ShowPosition)
                {
                    // The tooltip puts the two readings on separate lines where Display separates
                    // them with "/".
                    if (!String.IsNullOrEmpty(text))
                        text += Environment.NewLine;

                    ModeData position = _modeData[ControlDisplayModes.PositionOutput];
                    text += position.TooltipTitle + position.CurrentValue.ToString(position.DisplayFormat) + position.DisplayUnits;
                }
                return text;
            }
        }

        /// <summary>
        /// Indication whther the Voltage is shown and whether the Voltage units is displayed.
        /// </summary>
        public bool ShowVoltage
        {
            get
            {
                return Mode == ControlDisplayModes.Voltage;
            }
            set
            {
                // Setting false leaves the mode unchanged; the mode only changes when another mode
                // is chosen.
                if (value)
                    Mode = ControlDisplayModes.Voltage;
                UpdateDisplay();
            }
        }

        /// <summary>
        /// Indication whther the Position is shown and whether the Position units is displayed.
        /// </summary>
        public bool ShowPosition
        {
            get
            {
                return Mode == ControlDisplayModes.PositionOutput;
            }
            set
            {
                if (value)
                    Mode = ControlDisplayModes.PositionOutput;
                UpdateDisplay();
            }
        }

        /// <summary>
        /// Position and voltage choices are unavailable while force is enabled, because force takes
        /// over the display.
        /// </summary>
        public bool CanShowPosition => PermittedModes.HasFlag(ControlDisplayModes.PositionOutput) && !_forceEnabled;

        public bool CanShowVoltage => !_forceEnabled;

        public bool CanShowForce => _forceEnabled;

        /// <summary>
        /// The maximum force, reached at max travel, equals the calibration value.
        /// </summary>
        public string MaxForce => _forceCalib.ToString("0 N");

        #endregion
    }
}
