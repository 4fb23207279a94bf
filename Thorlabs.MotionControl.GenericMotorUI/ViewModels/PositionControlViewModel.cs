using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;

namespace Thorlabs.MotionControl.GenericMotorUI.ViewModels
{
    /// <summary>
    /// Target position entry of the motor panel; targets are accepted only while connected.
    /// </summary>
    public class PositionControlViewModel : SetTargetViewModel
    {
        private readonly ConnectionState _connectionState;
        private decimal _position;
        private decimal _targetPosition;

        public PositionControlViewModel(ConnectionState connectionState)
        {
            _connectionState = connectionState;
        }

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
                IsTargetInvalid = !_connectionState.Connected;
            }
        }

        /// <summary>
        /// Converts a position read from the device into the value shown.
        /// </summary>
        public virtual void UpdatePosition(decimal position)
        {
            Position = position;
        }
    }

    /// <summary>
    /// Position display that follows an encoder: the shown value is the position scaled by the
    /// encoder's calibration factor when an encoder is in use.
    /// </summary>
    public class PositionEncoderViewModel : PositionControlViewModel
    {
        public enum EncoderModes
        {
            None,
            Encoder,
            PIDLoopEncoder,
            Default = None,
            Quadrature = Encoder,
            PI = PIDLoopEncoder
        }

        private EncoderModes _encoderMode;
        private decimal _calibrationFactor;
        private PIDLoopEncoderParameters.LoopModes _loopMode;

        public PositionEncoderViewModel(ConnectionState connectionState) : base(connectionState)
        {
        }

        public EncoderModes EncoderMode => _encoderMode;

        public PIDLoopEncoderParameters.LoopModes LoopMode => _loopMode;

        public void SetCalibrationFactor(EncoderModes encoderMode, decimal calibrationFactor, PIDLoopEncoderParameters.LoopModes loopMode = default(PIDLoopEncoderParameters.LoopModes))
        {
            _encoderMode = encoderMode;
            _calibrationFactor = calibrationFactor;
            _loopMode = loopMode;
            RaisePropertyChanged(() => EncoderMode);
            RaisePropertyChanged(() => LoopMode);
        }

        public override void UpdatePosition(decimal position)
        {
            Position = _encoderMode == EncoderModes.Encoder ? position * _calibrationFactor : position;
        }
    }
}
