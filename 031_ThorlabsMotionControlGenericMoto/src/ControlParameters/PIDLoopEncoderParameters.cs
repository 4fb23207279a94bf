using System;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.GenericMotor;
using MOT_PID_LoopMode = Thorlabs.MotionControl.PrivateInternal.Motor.PIDLoopEncoderSettings.MOT_PID_LoopMode;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// This class provides the basic information on for the PID encoder parameters.
    /// </summary>
    public class PIDLoopEncoderParameters
    {
        /// <summary>
        /// A detached value holder: unlike the settings wrappers, it has no link to any device
        /// settings object.
        /// </summary>
        private MOT_PID_LoopMode _loopMode;
        private Int32 _proportionalGain;
        private Int32 _integralGain;
        private Int32 _derivativeGain;
        private Int32 _PIDOutputLimit;
        private Int32 _PIDTolerance;

        #region Copy and Initialisation
        /// <summary>
        /// Initializes a new instance of the <see cref="PIDLoopEncoderParameters"/> class.
        /// </summary>
        /// <param name="pidLoopParameters">The pid parameters.</param>
        public PIDLoopEncoderParameters(PIDLoopEncoderParameters pidLoopParameters)
        {

            // Copies every field including the loop mode, so the new object is independent of the
            // source; a null source throws NullReferenceException.
            _proportionalGain = pidLoopParameters._proportionalGain;
            _integralGain = pidLoopParameters._integralGain;
            _derivativeGain = pidLoopParameters._derivativeGain;
            _PIDOutputLimit = pidLoopParameters._PIDOutputLimit;
            _PIDTolerance = pidLoopParameters._PIDTolerance;
            _loopMode = pidLoopParameters._loopMode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PIDLoopEncoderParameters"/> class.
        /// </summary>
        public PIDLoopEncoderParameters()
        {
        }
        #endregion

        #region Properties 
       
        /// <summary>
        /// An enum containing the different loop modes available.
        /// </summary>
        public enum LoopModes : short
        {
            /// <summary>
            /// The loop mode has not been set
            /// </summary>
            [StringValue("Undefined")]
            Undefined = 0,
            /// <summary>
            /// The loop mode is configured as open loop
            /// </summary>
            [StringValue("Open Loop")]
            OpenLoop = 1,
            /// <summary>
            /// The loop mode is configured as closed loop
            /// </summary>
            [StringValue("Closed Loop")]
            ClosedLoop = 2,
        }

        /// <summary>
        /// Gets or sets the PID loop mode.
        /// </summary>
        public LoopModes LoopMode
        {
            // LoopModes and MOT_PID_LoopMode are converted by unchecked casts, so their numeric
            // values must stay aligned.
            get { return (LoopModes)_loopMode; }
            set { _loopMode = (MOT_PID_LoopMode)value; }
        }

        /// <summary>
        /// Gets or sets the PID error tolerance.  This value represents the encoder count value that the PID position must be
        /// within in order to signal the in position bit has been met. 
        /// </summary>
        /// <value>The s pid tolerance.</value>
        public Int32 PIDTolerance
        {
            // Tolerance is measured in encoder counts, as the property summary says, and is stored
            // without any range check.
            get { return _PIDTolerance; }
            set { _PIDTolerance = value; }
        }

        /// <summary>
        /// Gets or sets the PID algorithm output limit.
        /// </summary>
        /// <value>The PID output limit.</value>
        public Int32 PIDOutputLimit
        {
            get { return _PIDOutputLimit; }
            set { _PIDOutputLimit = value; }
        }

        /// <summary>
        /// Gets or sets the derivative gain.
        /// </summary>
        /// <value>The s derivative gain.</value>
        public Int32 DerivativeGain
        {
            get { return _derivativeGain; }
            set { _derivativeGain = value; }
        }

        /// <summary>
        /// Gets or sets the integral gain.
        /// </summary>
        /// <value>The s integral gain.</value>
        public Int32 IntegralGain
        {
            get { return _integralGain; }
            set { _integralGain = value; }
        }

        /// <summary>
        /// Gets or sets the proportional gain.
        /// </summary>
        /// <value>The s proportional gain.</value>
        public Int32 ProportionalGain
        {
            get { return _proportionalGain; }
            set { _proportionalGain = value; }
        }
        #endregion
    }
}
