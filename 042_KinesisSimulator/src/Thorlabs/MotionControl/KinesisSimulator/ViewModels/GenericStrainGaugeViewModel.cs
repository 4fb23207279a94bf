/*
 * Links one strain gauge channel's simulator to the UI, in both directions. Initialize looks up
 * the simulator by bay address, subscribes to it, and then sets the output, range and noise
 * targets through their setters, which sends them to the simulator. User targets are percentages.
 * ToInt16 turns them into raw values against a full scale for each setting: 32767 for output,
 * 16384 for range and 4096 for noise. Simulation data that comes back is turned into percentages
 * by ToDecimal. The display mode can be changed from the UI or set by a status update.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    public class GenericStrainGaugeViewModel : GenericChannelViewModel
    {
        private readonly GenericStrainGaugeDevice _strainGauge;
        private readonly byte _channelAddress;
        private StrainGaugeSimulator _simulator;

        public GenericStrainGaugeViewModel(GenericStrainGaugeDevice device, byte bayAddress, string channelName) 
            : base(device, bayAddress, channelName)
        {
            _strainGauge = device;
            _channelAddress = bayAddress;

            // This runs before Initialize, so the setter's null-conditional call cannot reach the
            // simulator. Only local state and change notifications are affected here.
            DisplayMode = TSG_Display_Modes.TSG_Voltage;
        }

        public override void Initialize()
        {
            _simulator = _strainGauge.GetSimulator(_channelAddress);
            _simulator.StatusUpdated += GenericStrainGaugeViewModel_StatusUpdated;
            // Traced through the setters: output 50 becomes raw 16383. Limits 50 then send range
            // 8192 with noise 0. Noise 10 then sends range 8192 with noise 409.
            TargetValue = 50;
            TargetLimits = 50;
            TargetNoise = 10;
        }

        decimal _force;
        decimal _position;
        public decimal Position
        {
            get { return _position; }
            set { _position = value; RaisePropertyChanged(() => Position); }
        }

        decimal _voltage;
        public decimal Voltage
        {
            get { return _voltage; }
            set { _voltage = value; RaisePropertyChanged(() => Voltage); }
        }

        public decimal Force
        {
            get { return _force; }
            set { _force = value; RaisePropertyChanged(() => Force); }
        }

        decimal _targetValue;
        public decimal TargetValue
        {
            get { return _targetValue; }
            set 
            { 
                _targetValue = value; RaisePropertyChanged(() => TargetValue);
                // This setter has no null check, so it needs Initialize to have run. Example: 50
                // becomes 50 * 32767 / 100 = 16383.5, which is stored as 16383.
                _simulator.SetTargetOutput(ToInt16(_targetValue, 32767, 100));
            }
        }

        private decimal ToDecimal(int value, short scalar, decimal divisor)
        {
            // Converts a raw value back to a percentage. The truncation in ToInt16 means a round
            // trip is not exact: raw 16383 gives about 49.998, not 50.
            return divisor*value/scalar;
        }

        private short ToInt16(decimal value, short scalar, decimal divisor)
        {
            // The value is clamped to the range 0 to scalar before the cast, so it can't overflow
            // short. The fraction is truncated toward zero. For example, noise 10 becomes 409.6
            // and is stored as 409; 150 percent is clamped to the full scale.
            return (short)Math.Max(0, Math.Min(scalar, value * scalar / divisor));
        }

        decimal _targetNoise;
        public decimal TargetNoise
        {
            get { return _targetNoise; }
            set
            {
                _targetNoise = value; 
                RaisePropertyChanged(() => TargetNoise);
                if (_simulator != null)
                {
                    // Range and noise are sent together in one call, so each of these two setters
                    // also re-sends the other's current value.
                    _simulator.SetTargetLimits(ToInt16(_targetLimits, 16384, 100), ToInt16(_targetNoise, 4096, 100));
                }
            }
        }

        decimal _targetLimits;
        public decimal TargetLimits
        {
            get { return _targetLimits; }
            set
            {
                _targetLimits = value;
                RaisePropertyChanged(() => TargetLimits);
                if (_simulator != null)
                {
                    _simulator.SetTargetLimits(ToInt16(_targetLimits, 16384, 100),ToInt16(_targetNoise, 4096, 100));
                }
            }
        }

        /// <summary>
        /// DisplayModeStr looks up labels here by key. A mode missing from this table would throw
        /// when read.
        /// </summary>
        private Dictionary<TSG_Display_Modes, string> _displayModes = new Dictionary<TSG_Display_Modes, string>()
        {
            { TSG_Display_Modes.TSG_Voltage, "Voltage"},
            { TSG_Display_Modes.TSG_Position, "Position"},
            { TSG_Display_Modes.TSG_Force, "Force"},
        };

        public Dictionary<TSG_Display_Modes, string> DisplayModes
        {
            get { return _displayModes; }
        }

        TSG_Display_Modes _targetMode;
        public TSG_Display_Modes DisplayMode
        {
            get { return _targetMode; }
            set
            {
                // Nothing happens when the mode is unchanged, so a status update that reports the
                // current mode is not sent back to the simulator.
                if (_targetMode != value)
                {
                    _targetMode = value;
                    RaisePropertyChanged(() => DisplayMode);
                    RaisePropertyChanged(() => IsVoltageMode);
                    RaisePropertyChanged(() => IsPositionMode);
                    RaisePropertyChanged(() => IsForceMode);
                    RaisePropertyChanged(() => DisplayModeStr);
                    _simulator?.SetDisplayMode(_targetMode);
                }
            }
        }

        public string DisplayModeStr
        {
            get { return _displayModes[_targetMode]; }
        }

        public bool IsVoltageMode
        {
            get { return _targetMode == TSG_Display_Modes.TSG_Voltage;}
        }
        public bool IsPositionMode
        {
            get { return _targetMode == TSG_Display_Modes.TSG_Position; }
        }
        public bool IsForceMode
        {
            get { return _targetMode == TSG_Display_Modes.TSG_Force; }
        }

        private void GenericStrainGaugeViewModel_StatusUpdated(StrainGaugeStatus status, OutputSimulator.SimulationData data, TSG_Display_Modes? displayMode)
        {
            if (Application.Current == null)
            {
                return;
            }

            Application.Current.Dispatcher.BeginInvoke((System.Action) (() =>
            {
                // The factors of 32767 cancel. Voltage works out to Reading / 131072 * 42941 /
                // 10000 * 10, and Position is twice Voltage. For example, a Reading of 131072
                // gives Voltage 42.941 and Position 85.882. Force uses the simulator's
                // ForceCalibration divided by 1000 as its full scale.
                var temp = (decimal)32767 * ((decimal)status.Reading / 131072 * 42941) / 10000;
                Position = temp*20/32767;
                Voltage = temp*10/32767;
                Force = temp * (_simulator.ForceCalibration / (decimal)1000) / 32767;


                if (data != null)
                {
                    // The backing fields are written directly, so the setters don't send these
                    // values back to the simulator. Notifications are raised by hand below.
                    _targetValue = ToDecimal(data.TargetOutput, 32767, 100);
                    _targetNoise = ToDecimal(data.TargetNoise, 4096, 100);
                    _targetLimits = ToDecimal(data.TargetRange, 16384, 100);
                
                    RaisePropertyChanged(() => TargetValue);
                    RaisePropertyChanged(() => TargetNoise);
                    RaisePropertyChanged(() => TargetLimits);
                }
                if (displayMode.HasValue)
                {
                    // This goes through the setter, which calls the simulator only if the reported
                    // mode differs from the current one.
                    DisplayMode = displayMode.Value;
                }
            }));
        }

    }
}
