/*
 * Holds a piezo output target and its limits in up to three units: voltage always, plus percentage
 * and position when the flags passed to the constructor include them. Each unit has its own
 * ModeData record with target, range, step and format. Switching Mode changes which record Target,
 * MinValue, MaxValue, StepValue, DisplayUnits and TargetToolTip read, so each unit keeps its own
 * target. The range setters clamp the stored target into the new range, then raise change events
 * for every bound property.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using static Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits;

namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels
{
    public class TargetControlBaseViewModel : SetTargetViewModel
    {
        /// <summary>
        /// One record per unit; the properties below read the record of the current mode.
        /// </summary>
        protected class ModeData
        {
            public decimal TargetValue { get; set; }
            public decimal MinimumValue { get; set; }
            public decimal MaximumValue { get; set; }
            public decimal StepValue { get; set; }
            public string DisplayFormat { get; set; }
            public string DisplayUnits { get; set; }
            public string ShortDisplayUnits { get; set; }
        }

        /// <summary>
        /// Null until the constructor's SetMode call, and every target and limit property
        /// dereferences it.
        /// </summary>
        protected ModeData _currentMode;

        protected ControlDisplayModes _currentDisplayMode;
        /// <summary>
        /// Bit flags; the HasFlag checks below add a record only for the units included here.
        /// </summary>
        public readonly ControlDisplayModes _supportedModes;
        protected readonly Dictionary<ControlDisplayModes, ModeData> _modeData = new Dictionary<ControlDisplayModes, ModeData>();


        public TargetControlBaseViewModel(ControlDisplayModes modes)
        {
            _supportedModes = modes;

            // Added unconditionally, so the voltage range setters and the default mode always find
            // a record.
            _modeData.Add(ControlDisplayModes.Voltage, new ModeData
            {
                TargetValue = 0.0M,
                MinimumValue = 0.0M,
                MaximumValue = 75.0M,
                StepValue = 0.1M,
                DisplayFormat = "0.00",
                DisplayUnits = "V",
                ShortDisplayUnits = "V"
            });

            if (modes.HasFlag(ControlDisplayModes.Percentage))
            {
                _modeData.Add(ControlDisplayModes.Percentage, new ModeData
                {
                    TargetValue = 0.0M,
                    MinimumValue = 0.0M,
                    MaximumValue = 100.0M,
                    StepValue = 0.1M,
                    DisplayFormat = "0.00",
                    DisplayUnits = "%",
                    ShortDisplayUnits = "%"
                });
            }

            // The maximum of 100 is only a starting value until SetPositionRange supplies the real
            // travel.
            if (modes.HasFlag(ControlDisplayModes.Position))
            {
                _modeData.Add(ControlDisplayModes.Position, new ModeData
                {
                    TargetValue = 0.0M,
                    MinimumValue = 0.0M,
                    MaximumValue = 100.0M,
                    StepValue = 0.01M,
                    DisplayFormat = "0.000",
                    DisplayUnits = "µm",
                    ShortDisplayUnits = "µm"
                });
            }

            // Because _currentMode is still null, SetMode always switches here whatever the
            // initial enum value of Mode is.
            SetMode(ControlDisplayModes.Voltage);
        }


        public virtual void SetMode(ControlDisplayModes mode)
        {
            // Skips the switch when the requested mode is already current, once a record has been
            // selected.
            if (_currentMode == null || mode != Mode)
            {
                Mode = mode;
                UpdateProperties();
            }
        }

        protected virtual void UpdateProperties()
        {
            // Send update events
            RaisePropertyChanged(() => Target);
            RaisePropertyChanged(() => MinValue);
            RaisePropertyChanged(() => MaxValue);
            RaisePropertyChanged(() => StepValue);
            RaisePropertyChanged(() => TargetToolTip);
            RaisePropertyChanged(() => DisplayUnits);
        }

        /// <summary>
        /// Sets the voltage range.
        /// </summary>
        /// <param name="minVoltage">Min voltage.</param>
        /// <param name="maxVoltage">Max voltage.</param>
        public virtual void SetVoltageRange(decimal minVoltage, decimal maxVoltage)
        {
            _modeData[ControlDisplayModes.Voltage].MaximumValue = (maxVoltage);
            _modeData[ControlDisplayModes.Voltage].MinimumValue = (minVoltage);
            // Clamps the target into the new range: a target of 80 with range 0 to 75 becomes 75;
            // a target of 5 with range 10 to 75 becomes 10.
            _modeData[ControlDisplayModes.Voltage].TargetValue = System.Math.Max(minVoltage, System.Math.Min(_modeData[ControlDisplayModes.Voltage].TargetValue, maxVoltage));
            UpdateProperties();
        }

        /// <summary>
        /// Sets the maximum voltage.
        /// </summary>
        public void SetVoltageRange(decimal maxVoltage)
        {
            _modeData[ControlDisplayModes.Voltage].MaximumValue = (maxVoltage);
            // Only caps from above; the minimum is unchanged, and a target below it is not raised.
            _modeData[ControlDisplayModes.Voltage].TargetValue = System.Math.Min(_modeData[ControlDisplayModes.Voltage].TargetValue, maxVoltage);
            UpdateProperties();
        }

        public virtual void SetPositionRange(decimal maxPosition)
        {
            // Ignored when position was not among the supported modes, though the update events
            // below are still raised.
            if (_modeData.ContainsKey(ControlDisplayModes.Position))
            {
                _modeData[ControlDisplayModes.Position].MaximumValue = maxPosition;
                _modeData[ControlDisplayModes.Position].TargetValue = System.Math.Min(_modeData[ControlDisplayModes.Position].TargetValue, maxPosition);
                // The step is recomputed from the range 0 to maxPosition, with 100 passed as the
                // third argument.
                _modeData[ControlDisplayModes.Position].StepValue = Utility.GetBestStep(0.0M, maxPosition, 100);
            }

            UpdateProperties();
        }

        #region Properties
        public decimal Target
        {
            get => _currentMode.TargetValue;
            set
            {
                // Not clamped to MinValue or MaxValue here; only the range setters clamp.
                _currentMode.TargetValue = value;
                RaisePropertyChanged(() => Target);
                RaisePropertyChanged(() => TargetToolTip);
            }
        }

        public decimal MinValue => _currentMode.MinimumValue;

        public decimal MaxValue => _currentMode.MaximumValue;

        public decimal StepValue => _currentMode.StepValue;

        /// <summary>
        /// Formatted with the current mode's format: 12.5 V shows as "12.50 V", and 3.2 in position
        /// mode shows as "3.200 µm".
        /// </summary>
        public string TargetToolTip => Target.ToString(_currentMode.DisplayFormat) + " " + DisplayUnits;

        public string DisplayUnits => _currentMode.DisplayUnits;
        #endregion


        public ControlDisplayModes Mode
        {
            get => _currentDisplayMode;
            set
            {
                _currentDisplayMode = value;
                RaisePropertyChanged(() => Mode);
                // Indexing the dictionary throws KeyNotFoundException for a mode without a record,
                // such as Position when the constructor flags lacked it.
                _currentMode = _modeData[_currentDisplayMode];

                UpdateProperties();
            }
        }

        public ControlDisplayModes SupportedModes => _supportedModes;

        #region IsOpen property
        /// <summary>
        /// Plain bindable flag; nothing else in this class reads it.
        /// </summary>
        private bool _isOpen = false;
        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                _isOpen = value;
                RaisePropertyChanged(() => IsOpen);
            }
        }
        #endregion
    }
}
