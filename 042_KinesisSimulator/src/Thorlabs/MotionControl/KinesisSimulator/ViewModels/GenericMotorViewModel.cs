/*
 * Drives one motor channel of a simulated motor device from the UI and shows its position. The
 * commands forward home, jog, relative, absolute and stop requests to the device, using the
 * channel address given at construction and reading the step size and target from bound
 * properties. Initialize looks up the channel's simulator and subscribes to its status updates.
 * Each update is converted from device units to a real length and set on Position through the UI
 * dispatcher. Uninitialize removes that subscription. The actuator choices come from the
 * construction definition, and a new selection goes to the device once a simulator has been found.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.ConstructionDefinition;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    public class GenericMotorViewModel : GenericChannelViewModel
    {
        private readonly GenericMotorDevice _motor;
        /// <summary>
        /// Null until Initialize, and it stays null if the device has no simulator for this
        /// channel. In that case no status updates arrive and actuator changes are not forwarded.
        /// </summary>
        private MotorSimulator _simulator;
        private readonly byte _channelAddress;

        private string _actuatorName;
        private ObservableCollection<string> _actuatorList;

        private decimal _targetPosition;
        private decimal _targetStepSize;

        private ICommand _getHomeCommand;
        private ICommand _getJogForwardCommand;
        private ICommand _getJogBackCommand;
        private ICommand _getMoveRelForwardCommand;
        private ICommand _getMoveRelBackCommand;
        private ICommand _getMoveAbsCommand;
        private ICommand _getStopProfileCommand;
        private ICommand _getStopImmediateCommand;

        /// <summary>
        /// Gets the Home command.
        /// </summary>
        public ICommand ClickHomeCommand
        {
            // Each command is created on first access and cached, and forwards to the motor with
            // this channel's address.
            get { return _getHomeCommand ?? (_getHomeCommand = new RelayCommand(Home)); }
        }

        public ICommand ClickJogForwardCommand
        {
            get { return _getJogForwardCommand ?? (_getJogForwardCommand = new RelayCommand(JogForward)); }
        }

        public ICommand ClickJogBackCommand
        {
            get { return _getJogBackCommand ?? (_getJogBackCommand = new RelayCommand(JogReverse)); }
        }

        public ICommand ClickMoveRelForwardCommand
        {
            get { return _getMoveRelForwardCommand ?? (_getMoveRelForwardCommand = new RelayCommand(MoveRelForward)); }
        }

        public ICommand ClickMoveRelBackCommand
        {
            get { return _getMoveRelBackCommand ?? (_getMoveRelBackCommand = new RelayCommand(MoveRelReverse)); }
        }

        public ICommand ClickMoveAbsCommand
        {
            get { return _getMoveAbsCommand ?? (_getMoveAbsCommand = new RelayCommand(MoveAbsolute)); }
        }

        public ICommand ClickStopProfileCommand
        {
            get { return _getStopProfileCommand ?? (_getStopProfileCommand = new RelayCommand(MoveStopProfiled)); }
        }

        public ICommand ClickStopImmediateCommand
        {
            get { return _getStopImmediateCommand ?? (_getStopImmediateCommand = new RelayCommand(MoveStopImmediate)); }
        }



        public GenericMotorViewModel(GenericMotorDevice device, byte bayAddress, string channelName, ConstructionDefinitionItem constructionDefinition): base(device, bayAddress, channelName)
        {
            _actuatorName = constructionDefinition.ActuatorName;
            // The actuator list is copied into a new observable collection. The selected name is
            // stored through the field, so nothing is sent to the device here.
            _actuatorList = new ObservableCollection<string>(constructionDefinition.ActuatorList);

            _channelAddress = bayAddress;

            _motor = device;
        }

        

        public override void Initialize()
        {
            // Looks up the simulator for this channel. If there is none, the view model gets no
            // updates and Uninitialize does nothing.
            _simulator = _motor.GetSimulator(_channelAddress);

            if (_simulator == null)
            {
                return;
            }

            _simulator.StatusUpdated += GenericMotorViewModel_StatusUpdated;
        }

        void GenericMotorViewModel_StatusUpdated(MotorStatus status)
        {
            if(System.Windows.Application.Current == null){return;}
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action( () => {
                // Runs on the UI thread. The raw position in device units is converted to a real
                // length with the simulator's own converter.
                Position = _simulator.Converter.DeviceUnitToReal(status.Position, DeviceUnitConverter.UnitTypes.Length);
            }));
        }

        public override void Uninitialize()
        {
            if (_simulator == null)
            {
                return;
            }
            _simulator.StatusUpdated -= GenericMotorViewModel_StatusUpdated;
        }

        public string ActuatorName
        {
            get { return _actuatorName; }
            set
            {
                _actuatorName = value;
                RaisePropertyChanged(() => ActuatorName);

                // Once a simulator exists, a new selection is sent to the device together with
                // that simulator; before that, only the property changes.
                if (_simulator != null)_motor?.UpdateActuator(_simulator, _actuatorName);
            }
        }

        public ObservableCollection<string> ActuatorList
        {
            get { return _actuatorList; }
            set
            {
                _actuatorList = value;
                RaisePropertyChanged(() => ActuatorList);
            }
        }

        private decimal _position;
        /// <summary>
        /// Written by the status handler and bound by the view to show the current position.
        /// </summary>
        public decimal Position
        {
            get { return _position; }
            set
            {
                _position = value;
                RaisePropertyChanged(() => Position);
            }
        }

        public decimal TargetStepSize
        {
            get { return _targetStepSize; }
            set
            {
                _targetStepSize = value;
                RaisePropertyChanged(() => TargetStepSize);
            }
        }

        public decimal TargetPosition
        {
            get { return _targetPosition; }
            set
            {
                _targetPosition = value;
                RaisePropertyChanged(() => TargetPosition);
            }
        }

        private void Home()
        {
            _motor?.Home(_channelAddress);
        }

        private void JogForward()
        {
            _motor?.Jog(_channelAddress, MoveSimulator.Directions.Forwards);
        }

        private void JogReverse()
        {
            _motor?.Jog(_channelAddress, MoveSimulator.Directions.Reverse);
        }

        private void MoveRelForward()
        {
            // Moves by TargetStepSize; the reverse command negates it, so a step of 2.5 becomes a
            // move of -2.5.
            _motor?.MoveRelative(_channelAddress, TargetStepSize);
        }

        private void MoveRelReverse()
        {
            _motor?.MoveRelative(_channelAddress, -TargetStepSize);
        }

        private void MoveAbsolute()
        {
            _motor?.MoveAbsolute(_channelAddress, TargetPosition);
        }

        private void MoveStopImmediate()
        {
            _motor?.MoveStop(_channelAddress, true);
        }

        private void MoveStopProfiled()
        {
            _motor?.MoveStop(_channelAddress, false);
        }

    }
}
