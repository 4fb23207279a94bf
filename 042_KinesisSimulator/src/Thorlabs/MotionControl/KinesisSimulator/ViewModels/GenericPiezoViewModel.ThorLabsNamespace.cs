/*
 * Presents one piezo channel to the WPF UI. Initialize fetches the channel's PiezoSimulator and
 * subscribes to its status events, and each event is marshalled to the UI thread to refresh
 * Position, Voltage and IsClosedLoop. The Target setters push user input straight back into the
 * simulator. Initialize must run before any Target property is set, because the simulator field
 * stays null until then.
 */
using System;
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels
{
    public class GenericPiezoViewModel : GenericChannelViewModel
    {
        private readonly GenericPiezoDevice _piezo;
        private PiezoSimulator _simulator;
        /// <summary>
        /// The bay address doubles as the key used to fetch this channel's simulator.
        /// </summary>
        private readonly byte _channelAddress;

        public GenericPiezoViewModel(GenericPiezoDevice device, byte bayAddress, string channelName) :
            base(device, bayAddress, channelName)
        {
            _piezo = device;
            _channelAddress = bayAddress;
        }

        public override void Initialize()
        {
            _simulator = _piezo.GetSimulator(_channelAddress);
            _simulator.StatusUpdated += GenericMotorViewModel_StatusUpdated;
        }

        private void GenericMotorViewModel_StatusUpdated(PiezoStatus status)
        {
            // Without a running WPF application there is no dispatcher, so the status update is
            // dropped.
            if (System.Windows.Application.Current == null)
            {
                return;
            }

            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                new Action(
                    () =>
                    {
                        // Scales the raw position so that 32767 maps to 100; a raw 16384 gives
                        // about 50.0015 in decimal arithmetic.
                        Position = status.Position * 100 / 32767m;
                        Voltage = _simulator.ToVoltage(status.Voltage);
                        IsClosedLoop = status.IsClosedLoop;
                    }));
        }

        private decimal _position;
        public decimal Position
        {
            get { return _position; }
            set
            {
                _position = value;
                RaisePropertyChanged(() => Position);
            }
        }

        private decimal _voltage;
        public decimal Voltage
        {
            get { return _voltage; }
            set
            {
                _voltage = value;
                RaisePropertyChanged(() => Voltage);
            }
        }

        private bool _isClosedLoop;
        public bool IsClosedLoop
        {
            get { return _isClosedLoop; }
            set
            {
                _isClosedLoop = value;
                RaisePropertyChanged(() => IsClosedLoop);
            }
        }

        private decimal _targetPosition;
        public decimal TargetPosition
        {
            get { return _targetPosition; }
            set
            {
                _targetPosition = value;
                RaisePropertyChanged(() => TargetPosition);
                // Every set, even to an unchanged value, sends the target to the simulator again.
                _simulator.SimulateOutputPosition(_targetPosition);
            }
        }

        private decimal _targetVoltage;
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

        private bool _targetClosedLoop;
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
