namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    using System;

    /// <summary> This class contain position feedback loop parameter for a given controler.</summary>
    public class PositionLoopParameters
    {
        ///<summary> The proportional gain.</summary>
        private short _proportionalGain;

        ///<summary> The integral gain.</summary>
        private short _integralGain;

        ///<summary> The integral limit.</summary>
        private int _integralLimit;

        ///<summary> The derivative gain.</summary>
        private short _derivativeGain;

        ///<summary> The derivative recalculation time.</summary>
        private short _derivativeRecalculationTime;

        ///<summary> The factor for output.</summary>
        private int _factorForOutput;

        ///<summary> The velocity feed forward.</summary>
        private short _velocityfeedForward;

        ///<summary> The acceleration feed forward.</summary>
        private short _accelerationfeedForward;

        ///<summary> The position error limit.</summary>
        private int _positionErrorLimit;

        ///<summary> The device index of these parameters.</summary>
        private ushort _index;

        /// <summary>
        /// Initializes a new instance of the <see cref="PositionLoopParameters"/> class.
        /// </summary>
        /// <param name="positionLoopParameters">The position loop parameters.</param>
        public PositionLoopParameters(
            PositionLoopParameters positionLoopParameters)
        {
            // Field-by-field copy, so the new instance shares no state with the source; it does
            // the same work as Update.
            _proportionalGain = positionLoopParameters._proportionalGain;
            _integralGain = positionLoopParameters._integralGain;
            _integralLimit = positionLoopParameters._integralLimit;
            _derivativeGain = positionLoopParameters._derivativeGain;
            _derivativeRecalculationTime = positionLoopParameters._derivativeRecalculationTime;
            _factorForOutput = positionLoopParameters._factorForOutput;
            _velocityfeedForward = positionLoopParameters._velocityfeedForward;
            _accelerationfeedForward = positionLoopParameters._accelerationfeedForward;
            _positionErrorLimit = positionLoopParameters._positionErrorLimit;
            _index = positionLoopParameters._index;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PositionLoopParameters"/> class.
        /// </summary>
        public PositionLoopParameters() { }

        /// <summary>
        /// Update the position loop parameters.
        /// </summary>
        /// <param name="positionLoopParameters">The position loop parameters.</param>
        public void Update(PositionLoopParameters positionLoopParameters)
        {
            // Overwrites every field, the index included, so after Update this object also points
            // at the source's device slot, not only at its gains.
            _proportionalGain = positionLoopParameters._proportionalGain;
            _integralGain = positionLoopParameters._integralGain;
            _integralLimit = positionLoopParameters._integralLimit;
            _derivativeGain = positionLoopParameters._derivativeGain;
            _derivativeRecalculationTime = positionLoopParameters._derivativeRecalculationTime;
            _factorForOutput = positionLoopParameters._factorForOutput;
            _velocityfeedForward = positionLoopParameters._velocityfeedForward;
            _accelerationfeedForward = positionLoopParameters._accelerationfeedForward;
            _positionErrorLimit = positionLoopParameters._positionErrorLimit;
            _index = positionLoopParameters._index;
        }

        /// <summary> The proportional gain. </summary>
        public short ProportionalGain
        {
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
        public int IntegralLimit
        {
            // IntegralLimit, FactorForOutput and PositionErrorLimit are 32-bit while the other
            // gains are 16-bit, so values copied between them can be truncated.
            get { return _integralLimit; }
            set { _integralLimit = value; }
        }

        /// <summary> The derivative gain. </summary>
        public short DerivativeGain
        {
            get { return _derivativeGain; }
            set { _derivativeGain = value; }
        }

        /// <summary> The derivative recalculation time. </summary>
        public short DerivativeRecalculationTime
        {
            get { return _derivativeRecalculationTime; }
            set { _derivativeRecalculationTime = value; }
        }

        /// <summary> The factor for output. </summary>
        public int FactorForOutput
        {
            get { return _factorForOutput; }
            set { _factorForOutput = value; }
        }

        /// <summary> The velocity feed forward. </summary>
        public short VelocityFeedForward
        {
            get { return _velocityfeedForward; }
            set { _velocityfeedForward = value; }
        }

        /// <summary> The acceleration feed forward. </summary>
        public short AccelerationFeedForward
        {
            get { return _accelerationfeedForward; }
            set { _accelerationfeedForward = value; }
        }

        /// <summary> The position error limit. </summary>
        public int PositionErrorLimit
        {
            // Stored without a sign or range check, so a negative limit is kept as given.
            get { return _positionErrorLimit; }
            set { _positionErrorLimit = value; }
        }

        ///<summary> The device index.</summary>
        public ushort Index
        {
            // The index travels with the gains through both the copy constructor and Update.
            get { return _index; }
            set { _index = value; }
        }
    }
}
