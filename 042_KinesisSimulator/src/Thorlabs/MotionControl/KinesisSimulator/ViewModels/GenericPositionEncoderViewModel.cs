/*
 * Links a position readout encoder simulator to the UI. The simulator's status updates become a
 * Position in display units, a typed TargetPosition is pushed to the simulator as its output, and
 * a zero command resets the reading. Initialize fetches the simulator and subscribes to its
 * updates, and Uninitialize unsubscribes, so it must follow Initialize. Setting TargetPosition and
 * running the zero command also use the simulator, so both need Initialize to have run first.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    using Thorlabs.MotionControl.KinesisSimulator.Model;
    using Thorlabs.MotionControl.Tools.WPF;
    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;
    using Thorlabs.MotionControl.Tools.Logging;
    using Thorlabs.MotionControl.Tools.Common;

    public class GenericPositionEncoderViewModel : GenericChannelViewModel 
    {
        private readonly byte _channelAddress;
        private ICommand _getZeroCommand;
        private readonly PositionReadoutEncoder _positionReadoutEncoder;
        private decimal _position;
        private PositionReadoutEncoderSimulator _simulator;
        private decimal _targetPosition;
        
        public GenericPositionEncoderViewModel(PositionReadoutEncoder device, byte bayAddress, string channelName, string actuatorName)
            : base(device, bayAddress, channelName)
        {
            _channelAddress = bayAddress;
            _positionReadoutEncoder = device;
        }

        public ICommand ClickZeroCommand
        {
            get
            {
                if (_getZeroCommand == null)
                {
                    _getZeroCommand = new RelayCommand(Zero);
                }
                return _getZeroCommand;
            }
        }

        

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        public decimal Position
        {
            get { return _position; }
            set { _position = value; RaisePropertyChanged(() => Position); }
        }

        public decimal TargetPosition
        {
            get { return _targetPosition; }
            set
            {
                _targetPosition = value; 
                RaisePropertyChanged(() => TargetPosition);
                // The target goes to the simulator on every set, even an unchanged one, after
                // listeners have been notified.
                _simulator.SimulateOutputPosition(_targetPosition);
            }
        }


        void GenericMotorViewModel_StatusUpdated(PositionReadoutEncoderStatus status)
        {
            // Without a WPF Application the update is dropped; otherwise it is posted to the UI
            // thread so the Position change notification runs there.
            if (Application.Current == null)
            {
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The raw position is cast to decimal before dividing by 1,000,000, so a raw
                    // 2,500,000 shows as 2.5 with no integer truncation.
                    Position = ((decimal)status.Position / 1000000);
                }));
        }

        public override void Initialize()
        {
            _simulator = _positionReadoutEncoder.GetSimulator();
            _simulator.StatusUpdated += GenericMotorViewModel_StatusUpdated;
        }


        public override void Uninitialize()
        {
            _simulator.StatusUpdated -= GenericMotorViewModel_StatusUpdated;
        }



        private void Zero()
        {
            _simulator.SimulateZero();
        }
    }
}
