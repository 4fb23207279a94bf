/*
 * Links one piezo channel of a simulated device to the UI, in both directions. Initialize looks up
 * the channel's simulator by bay address and subscribes to its status events. Each status is
 * passed to the WPF dispatcher, which sets Position, Voltage and IsClosedLoop. The Target
 * properties carry user values the other way, into the simulator. Initialize must run before any
 * Target property is set, because those setters call the simulator directly.
 */
using System.Windows;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    public class GenericPiezoViewModel : GenericChannelViewModel
    {
        private readonly GenericPiezoDevice _piezo;
        private readonly byte _channelAddress;
        private PiezoSimulator _simulator;

        public GenericPiezoViewModel(GenericPiezoDevice device, byte bayAddress, string channelName) 
            : base(device, bayAddress, channelName)
        {
            _piezo = device;
            _channelAddress = bayAddress;
        }

        public override void Initialize()
        {
            _simulator = _piezo.GetSimulator(_channelAddress);
            _simulator.StatusUpdated += GenericMotorViewModel_StatusUpdated;
        }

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

        bool _isClosedLoop;
        public bool IsClosedLoop
        {
            get { return _isClosedLoop; }
            set { _isClosedLoop = value; RaisePropertyChanged(() => IsClosedLoop); }
        }

        private void GenericMotorViewModel_StatusUpdated(PiezoStatus status)
        {
            // Without a running WPF application there is no dispatcher to hand the update to, so
            // the status is dropped.
            if (Application.Current == null)
            {
                return;
            }

            Application.Current.Dispatcher.BeginInvoke((System.Action)(() =>
            {
                // Scales the raw position to a percentage of short.MaxValue. For example, 16383
                // gives 16383 * 100 / 32767 ≈ 49.998.
                Position = (decimal)status.Position * 100 / short.MaxValue;
                // The raw voltage is converted by the simulator itself rather than by a fixed
                // scale here.
                Voltage = _simulator.ToVoltage(status.Voltage);
                IsClosedLoop = status.IsClosedLoop;
            }));
        }

        decimal _targetPosition;
        public decimal TargetPosition
        {
            get { return _targetPosition; }
            set 
            { 
                _targetPosition = value; 
                RaisePropertyChanged(() => TargetPosition);
                // The target goes straight to the simulator. The displayed Position changes only
                // when the next status update comes back.
                _simulator.SimulateOutputPosition(_targetPosition);
            }
        }

        decimal _targetVoltage;
        public decimal TargetVoltage
        {
            get { return _targetVoltage; }
            set
            {
                _targetVoltage = value; 
                RaisePropertyChanged(() => TargetVoltage);
                _simulator.SimulateOutputVoltage(_targetVoltage);
            }
        }

        bool _targetClosedLoop;
        public bool TargetClosedLoop
        {
            get { return _targetClosedLoop; }
            set
            {
                _targetClosedLoop = value;
                RaisePropertyChanged(() => TargetClosedLoop);
                _simulator.SimulateControlMode(_targetClosedLoop);
            }
        }
    }
}
