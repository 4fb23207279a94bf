/*
 * Presents one quad-detector channel. Raw simulator status is converted into volts for display,
 * and user-entered targets, noise and limits are converted back into raw integers for the
 * simulator. Readings arrive through the StatusUpdated event and are applied on the WPF dispatcher
 * thread. Targets go the other way through SetTargetOutputs and SetTargetLimits on every setter
 * call. Both directions share the same full scales: 32767 for the signed X and Y values and 65535
 * for the sum, each equal to 10 V. Initialize must run before any target setter, because those
 * setters call the simulator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    public class GenericQuadViewModel : GenericChannelViewModel
    {
        private readonly GenericQuadDevice _quadDevice;
        private QuadSimulator _simulator;
        private readonly byte _channelAddress;

        private decimal _xDiff;
        private decimal _yDiff;

        private decimal _xDemand;
        private decimal _yDemand;

        private decimal _sum;

        private decimal _targetXValue;
        private decimal _targetYValue;
        private decimal _targetSumValue;

        private decimal _targetNoise;
        private decimal _targetLimits;

        private QD_OperatingMode _targetMode;
        /// <summary>
        /// Display names for each operating mode. OperatingModeStr looks modes up here, so a mode
        /// missing from this table throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<QD_OperatingMode, string> _operatingModes = new Dictionary<QD_OperatingMode, string>
        {
            {QD_OperatingMode.QD_Monitor, "Monitor"},
            {QD_OperatingMode.QD_OpenLoop, "Open Loop"},
            {QD_OperatingMode.QD_AutoOpenCloseLoop, "Auto Open Close Loop"},
            {QD_OperatingMode.QD_ClosedLoop, "Close Loop"}
        };

        public GenericQuadViewModel(GenericQuadDevice device, byte bayAddress, string channelName)
            : base(device, bayAddress, channelName)
        {
            _quadDevice = device;
            _channelAddress = bayAddress;
        }

        public override void Initialize()
        {
            // The simulator is fetched before the defaults below are set, because the target
            // setters call it and SetTargetOutputs has no null check.
            _simulator = _quadDevice.GetSimulator(_channelAddress);
            _simulator.StatusUpdated += GenericQuadViewModel_StatusUpdated;

            OperatingMode = QD_OperatingMode.QD_Monitor;
            // Each of these three setters resends all three outputs. For example, .4 V becomes raw
            // 1310, since .4 * 32767 / 10 = 1310.68, truncated.
            TargetXValue = .4M;
            TargetYValue = .2M;
            TargetSumValue = .35M;
            // After truncation, limits 2 becomes 327 (2 * 16384 / 100) and noise 1 becomes 40 (1 *
            // 4096 / 100).
            TargetLimits = 2;
            TargetNoise = 1;
        }

        private void GenericQuadViewModel_StatusUpdated(QuadStatus status, List<OutputSimulator.SimulationData> data, QD_OperatingMode? displayMode)
        {
            if (Application.Current == null) return;

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Raw signed differences are scaled so that 32767 reads 10 V. For example, 16384
                // gives 10 * 16384 / 32767, about 5.000 V.
                XDiff = ToDecimal(status.PosDifferenceX, 32767, 10);
                YDiff = ToDecimal(status.PosDifferenceY, 32767, 10);
                // The string properties are raised explicitly because they are computed from the
                // fields and have no setter of their own.
                RaisePropertyChanged(() => DifferenceStr);

                Sum = ToDecimal(status.Sum, 65535, 10);
                RaisePropertyChanged(() => SumStr);

                var xDemand = ToDecimal(status.DemandedPosX, 32767, 10);
                var yDemand = ToDecimal(status.DemandedPosY, 32767, 10);
                // DemandedStr is raised only when a demand value changed, unlike the difference
                // and sum strings, which are raised on every update.
                if (XDemand != xDemand || YDemand != yDemand)
                {
                    XDemand = xDemand;
                    YDemand = yDemand;
                    RaisePropertyChanged(() => DemandedStr);
                }
               
                // A null mode keeps the current mode. A new mode goes through the OperatingMode
                // setter, which also sends it to the simulator.
                if (displayMode != null) OperatingMode = displayMode.Value;
            }));
        }

        #region Position Display

        public decimal XDiff
        {
            get { return _xDiff; }
            set
            {
                if (_xDiff == value) return;
                _xDiff = value;
                RaisePropertyChanged(() => XDiff);
            }
        }

        public decimal YDiff
        {
            get { return _yDiff; }
            set
            {
                if (_yDiff == value) return;
                _yDiff = value;
                RaisePropertyChanged(() => YDiff);
            }
        }

        public string DifferenceStr
        {
            // Always three decimals, for example (5.000,-1.250) V.
            get {  return $"({_xDiff:0.000},{_yDiff:0.000}) V"; }
        }

        public decimal XDemand
        {
            get { return _xDemand; }
            set
            {
                if (_xDemand == value) return;
                _xDemand = value;
                RaisePropertyChanged(() => XDemand);
            }
        }

        public decimal YDemand
        {
            get { return _yDemand; }
            set
            {
                if (_yDemand == value) return;
                _yDemand = value;
                RaisePropertyChanged(() => YDemand);
            }
        }

        public string DemandedStr
        {
            // Shows one to three decimals: 2.5 shows as 2.5 and 1.23456 as 1.235.
            get { return $"({_xDemand:0.0##},{_yDemand:0.0##}) V"; }
        }

        public decimal Sum
        {
            get { return _sum; }
            set
            {
                if (_sum == value) return;
                _sum = value;
                RaisePropertyChanged(() => Sum);
            }
        }

        public string SumStr
        {
            get { return $"{_sum:0.0##} V"; }
        }

        #endregion // Position Display

        #region Set Target Position

        private void SetTargetOutputs()
        {
            // X and Y are clamped to ±32767 and the sum to 0..65535 before the cast, so targets
            // beyond ±TargetMax volts send full scale instead of overflowing.
            _simulator.SetTargetOutput(
                ToInt16(_targetXValue, 32767, TargetMax),
                ToInt16(_targetYValue, 32767, TargetMax),
                ToUInt16(_targetSumValue, 65535, TargetMax));
        }

        public decimal TargetXValue
        {
            get { return _targetXValue; }
            set
            {
                _targetXValue = value;
                RaisePropertyChanged(() => TargetXValue);
                SetTargetOutputs();
            }
        }

        public decimal TargetYValue
        {
            get { return _targetYValue; }
            set
            {
                _targetYValue = value;
                RaisePropertyChanged(() => TargetYValue);
                SetTargetOutputs();
            }
        }

        public decimal TargetSumValue
        {
            get { return _targetSumValue; }
            set
            {
                _targetSumValue = value;
                RaisePropertyChanged(() => TargetSumValue);
                SetTargetOutputs();
            }
        }

        /// <summary>
        /// Full-scale voltage, used as the divisor when targets are converted to raw values.
        /// </summary>
        public decimal TargetMax
        {
            get { return 10.0M; }
        }

        /// <summary>
        /// Maps a raw count to a real value as divisor * value / scalar, so value equal to scalar
        /// yields divisor. For example, a Sum of 65535 with divisor 10 gives 10 V.
        /// </summary>
        private decimal ToDecimal(int value, int scalar, decimal divisor)
        {
            return divisor * value / scalar;
        }

        /// <summary>
        /// Inverse of ToDecimal: computes value * scalar / divisor and clamps it to [-scalar,
        /// scalar]. The decimal-to-Int16 cast truncates toward zero, so -0.4 * 32767 / 10 gives
        /// -1310.
        /// </summary>
        private Int16 ToInt16(decimal value, Int16 scalar, decimal divisor)
        {
            return (Int16)Math.Max(-scalar, Math.Min(scalar, value * scalar / divisor));
        }

        private UInt16 ToUInt16(decimal value, UInt16 scalar, decimal divisor)
        {
            // Negative inputs clamp to 0, so a negative sum target is sent as zero.
            return (UInt16)Math.Max(0, Math.Min(scalar, value * scalar / divisor));
        }

        public decimal TargetNoise
        {
            get { return _targetNoise; }
            set
            {
                _targetNoise = value;
                RaisePropertyChanged(() => TargetNoise);
                // Limits and noise are always sent together, so changing one resends the current
                // value of the other. Before Initialize the call is skipped.
                if (_simulator != null) _simulator.SetTargetLimits(
                    ToInt16(_targetLimits, 16384, 100),
                    ToInt16(_targetNoise, 4096, 100));
            }
        }

        public decimal TargetLimits
        {
            get { return _targetLimits; }
            set
            {
                _targetLimits = value;
                RaisePropertyChanged(() => TargetLimits);
                // Same pairing as in TargetNoise, with limits scaled against 16384 and noise
                // against 4096, both over 100.
                if (_simulator != null) _simulator.SetTargetLimits(
                    ToInt16(_targetLimits, 16384, 100),
                    ToInt16(_targetNoise, 4096, 100));
            }
        }

        public Dictionary<QD_OperatingMode, string> OperatingModes { get { return _operatingModes; } }

        public QD_OperatingMode OperatingMode
        {
            get { return _targetMode; }
            set
            {
                // Returns early when the mode is unchanged, so the dependent properties and the
                // simulator are notified only on a real change.
                if (_targetMode == value) return;
                _targetMode = value;
                RaisePropertyChanged(() => OperatingMode);
                RaisePropertyChanged(() => IsMonitoring);
                RaisePropertyChanged(() => IsOpenLoop);
                RaisePropertyChanged(() => IsClosedLoop);
                RaisePropertyChanged(() => OperatingModeStr);
                RaisePropertyChanged(() => TargetMax);
                if(_simulator!= null) _simulator.SetOperatingMode(_targetMode);
            }
        }

        public string OperatingModeStr
        {
            get { return _operatingModes[_targetMode]; }
        }

        public bool IsMonitoring
        {
            get { return _targetMode == QD_OperatingMode.QD_Monitor; }
        }

        public bool IsOpenLoop
        {
            get { return _targetMode == QD_OperatingMode.QD_OpenLoop; }
        }

        public bool IsClosedLoop
        {
            get { return _targetMode == QD_OperatingMode.QD_ClosedLoop; }
        }

        #endregion // Set Target Position
    }
}
