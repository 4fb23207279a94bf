/*
 * Links an inertial motor device to the UI. Initialize fills the channel selector, looks up the
 * simulator for the bay address, subscribes to status events and then starts the simulator. Each
 * status update is wrapped in a new InertialMotorStatus on the dispatcher and shown as text, one
 * line per channel. The buttons call the motor device, not the simulator, passing the bay address
 * and the selected channel.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    public class InertialMotorViewModel : GenericChannelViewModel
    {
        private readonly InertialMotor _motor;
        private readonly byte _channelAddress;
        private InertialMotorSimulator _simulator;
        private string _actuatorName;

        public InertialMotorViewModel(InertialMotor device, byte bayAddress, string channelName)
            :base(device, bayAddress, channelName)
        {
            ActuatorName = channelName;
            _channelAddress = bayAddress;
            _motor = device;
        }

        public override void Initialize()
        {
            // Appends 1 through ChannelCount without clearing the list first. For a count of 3,
            // the selector offers 1, 2 and 3.
            for (var i = 1; i <= _motor.ChannelCount; i++)
            {
                _channels.Add(i);
            }

            _simulator = _motor.GetSimulator(_channelAddress);
            // The subscription is made before InitializeSimulator is called.
            _simulator.StatusUpdated += GenericMotorViewModel_StatusUpdated;
            _simulator.InitializeSimulator();
        }

        /// <summary>
        /// Holds a default status until the first update arrives, so UpdateStatus has an object to
        /// read if Channel changes first.
        /// </summary>
        private InertialMotorStatus _status = new InertialMotorStatus();
        private void GenericMotorViewModel_StatusUpdated(InertialMotorStatus status)
        {
            if (Application.Current == null)
            {
                return;
            }

            Application.Current.Dispatcher.BeginInvoke((System.Action) (() =>
            {
                _status = new InertialMotorStatus(status.Data);
                UpdateStatus();
            }));
        }

        private void UpdateStatus()
        {
            var positions = new StringBuilder();
            // ChannelCount decides how many of the four fixed position fields appear. Zero gives
            // an empty string, and any count above four still shows only four. Invariant culture
            // keeps the number format the same whatever the machine's locale.
            if (_motor.ChannelCount > 0)
            {
                positions.AppendLine(_status.Data.Position1.ToString(CultureInfo.InvariantCulture));
            }

            if (_motor.ChannelCount > 1)
            {
                positions.AppendLine(_status.Data.Position2.ToString(CultureInfo.InvariantCulture));
            }

            if (_motor.ChannelCount > 2)
            {
                positions.AppendLine(_status.Data.Position3.ToString(CultureInfo.InvariantCulture));
            }

            if (_motor.ChannelCount > 3)
            {
                positions.AppendLine(_status.Data.Position4.ToString(CultureInfo.InvariantCulture));
            }

            Positions = positions.ToString();
        }

        public override void Uninitialize()
        {
            // Assumes Initialize has already assigned the simulator.
            _simulator.StatusUpdated -= GenericMotorViewModel_StatusUpdated;
        }

        private int _channel = 1;
        public int Channel
        {
            get { return _channel; }
            // Changing the channel rebuilds Positions from the last status received.
            set { _channel = value; RaisePropertyChanged(() => Channel); UpdateStatus();}
        }

        private ObservableCollection<int> _channels = new ObservableCollection<int>();
        public ObservableCollection<int> Channels
        {
            get { return _channels; }
        }

        public string ActuatorName
        {
            get { return _actuatorName; }
            set { _actuatorName = value; RaisePropertyChanged(() => ActuatorName); }
        }

        private string _positions;
        public string Positions
        {
            get { return _positions; }
            set { _positions = value; RaisePropertyChanged(() => Positions); }
        }

        private int _targetStepSize;
        public int TargetStepSize
        {
            get { return _targetStepSize; }
            set { _targetStepSize = value; RaisePropertyChanged(() => TargetStepSize); }
        }

        private int _targetPosition;
        public int TargetPosition
        {
            get { return _targetPosition; }
            set { _targetPosition = value; RaisePropertyChanged(() => TargetPosition); }
        }

        private ICommand _getZeroCommand;
        public ICommand ClickZeroCommand
        {
            get { return _getZeroCommand ?? (_getZeroCommand = new RelayCommand(Zero)); }
        }

        private ICommand _getJogForwardCommand;
        public ICommand ClickJogForwardCommand
        {
            get { return _getJogForwardCommand ?? (_getJogForwardCommand = new RelayCommand(JogForward)); }
        }

        private ICommand _getJogBackCommand;
        public ICommand ClickJogBackCommand
        {
            get { return _getJogBackCommand ?? (_getJogBackCommand = new RelayCommand(JogReverse)); }
        }

        private ICommand _getMoveAbsCommand;
        public ICommand ClickMoveAbsCommand
        {
            get { return _getMoveAbsCommand ?? (_getMoveAbsCommand = new RelayCommand(MoveAbsolute)); }
        }

        private ICommand _getStopImmediateCommand;
        public ICommand ClickStopImmediateCommand
        {
            get { return _getStopImmediateCommand ?? (_getStopImmediateCommand = new RelayCommand(MoveStopImmediate)); }
        }

        private void Zero()
        {
            // Each command casts the 1-based selected channel to short and pairs it with the bay
            // address set in the constructor.
            _motor?.ZeroPosition(_channelAddress, (short)_channel);
        }

        private void JogForward()
        {
            _motor?.Jog(_channelAddress, (short)_channel, TravelDirection.Forwards);
        }

        private void JogReverse()
        {
            _motor?.Jog(_channelAddress, (short)_channel, TravelDirection.Reverse);
        }

        private void MoveAbsolute()
        {
            // TargetPosition is passed as entered, with no range check here.
            _motor?.MoveAbsolute(_channelAddress, (short)_channel, TargetPosition);
        }

        private void MoveStopImmediate()
        {
            _motor?.MoveStop(_channelAddress, (short)_channel);
        }
    }
}
