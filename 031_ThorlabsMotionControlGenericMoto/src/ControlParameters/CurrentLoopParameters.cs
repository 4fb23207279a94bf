namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    using System;
    using Thorlabs.MotionControl.Tools.Common;

    /// <summary>
    /// This class contains the current loop parameters for the a controller.
    /// </summary>
    public class CurrentLoopParameters
    {
        ///<summary> The phase attached to these current loop parameters.</summary>
        private CurrentLoopPhases _phase;

        ///<summary> The proportional gain.</summary>
        private short _proportionalGain;

        ///<summary> The integral gain.</summary>
        private short _integralGain;

        ///<summary> The integral limit.</summary>
        private short _integralLimit;

        ///<summary> The dead error band.</summary>
        private short _deadErrorBand;

        ///<summary> The feed forward.</summary>
        private short _feedForward;

        ///<summary> The device index of these parameters.</summary>
        private ushort _index;

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrentLoopParameters"/> class.
        /// </summary>
        /// <param name="currentLoopParameters">The current loop parameters.</param>
        public CurrentLoopParameters(
            CurrentLoopParameters currentLoopParameters)
        {
            // Copies every field, including the phase and device index, so the new instance has no
            // link to the source and editing one never changes the other.
            _phase = currentLoopParameters._phase;
            _proportionalGain = currentLoopParameters._proportionalGain;
            _integralGain = currentLoopParameters._integralGain;
            _integralLimit = currentLoopParameters._integralLimit;
            _deadErrorBand = currentLoopParameters._deadErrorBand;
            _feedForward = currentLoopParameters._feedForward;
            _index = currentLoopParameters._index;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrentLoopParameters"/> class.
        /// </summary>
        public CurrentLoopParameters() { }

        /// <summary> The current loop phases. </summary>
        public enum CurrentLoopPhases : short
        {
            /// <summary>
            /// Denotes Phase A.
            /// </summary>
            [StringValue("Phase A")]
            PhaseA = 0,

            /// <summary>
            /// Denote Phase B.
            /// </summary>
            [StringValue("Phase B")]
            PhaseB = 1,

            /// <summary>
            /// Denotes Phases A and B.
            /// </summary>
            [StringValue("Phases A & B")]
            PhaseAB = 2,
        }

        /// <summary> The phase. </summary>
        public CurrentLoopPhases Phase
        {
            // The phase is stored as a short-backed enum, so a cast value outside PhaseA, PhaseB
            // and PhaseAB is kept as it is, with no check.
            get { return _phase; }
            set { _phase = value; }
        }

        /// <summary> The proportional gain. </summary>
        public short ProportionalGain
        {
            // All gains and limits in this class are raw 16-bit values held without range checks,
            // so callers must keep them within what the controller accepts.
            get { return _proportionalGain; }
            set { _proportionalGain = value; }
        }

        /// <summary> The integral gain. </summary>
        public short IntegralGain
        {
            get { return _integralGain; }
            set { _integralGain = value; }
        }

        /// <summary> The integral limit. </summary>
        public short IntegralLimit
        {
            get { return _integralLimit; }
            set { _integralLimit = value; }
        }

        /// <summary> The dead error band. </summary>
        public short DeadErrorBand
        {
            get { return _deadErrorBand; }
            set { _deadErrorBand = value; }
        }

        /// <summary> The feed forward. </summary>
        public short FeedForward
        {
            get { return _feedForward; }
            set { _feedForward = value; }
        }

        /// <summary> The device index. </summary>
        public ushort Index
        {
            // Index says which device slot these parameters belong to, and the copy constructor
            // carries it across with the gains.
            get { return _index; }
            set { _index = value; }
        }
    }
}
