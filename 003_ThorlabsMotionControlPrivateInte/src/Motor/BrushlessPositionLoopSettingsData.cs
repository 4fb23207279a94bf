/*
 * Holds one position-loop PID parameter set as nine int fields plus the set's byte Index, each
 * mirrored by a pass-through property. It can produce a copy of itself, a fresh instance filled
 * with fixed default values, and a field-by-field equality test. The position-loop settings array
 * uses this type as its item data.
 */
using Thorlabs.MotionControl.PrivateInternal.Internal;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    public class BrushlessPositionLoopSettingsData : IIndexed, IDefaultValueProvider<BrushlessPositionLoopSettingsData>, ICloneable<BrushlessPositionLoopSettingsData>
    {
        public int _proportionalGain;
        public int _integralGain;
        public int _integralLimit;
        public int _derivativeGain;
        public int _derivativeRecalculationTime;
        public int _factorForOutput;
        public int _velocityFeedForward;
        public int _accelerationFeedForward;
        public int _positionErrorLimit;
        public byte _index;

        public int ProportionalGain { get => _proportionalGain; set => _proportionalGain = value; }
        public int IntegralGain { get => _integralGain; set => _integralGain = value; }
        public int IntegralLimit { get => _integralLimit; set => _integralLimit = value; }
        public int DerivativeGain { get => _derivativeGain; set => _derivativeGain = value; }
        public int DerivativeRecalculationTime { get => _derivativeRecalculationTime; set => _derivativeRecalculationTime = value; }
        public int FactorForOutput { get => _factorForOutput; set => _factorForOutput = value; }
        public int VelocityFeedForward { get => _velocityFeedForward; set => _velocityFeedForward = value; }
        public int AccelerationFeedForward { get => _accelerationFeedForward; set => _accelerationFeedForward = value; }
        public int PositionErrorLimit { get => _positionErrorLimit; set => _positionErrorLimit = value; }
        public byte Index { get => _index; set => _index = value; }

        /// <summary>
        /// MemberwiseClone gives a shallow copy, but every field is an int or a byte, so the copy
        /// shares nothing with this instance and can be edited freely.
        /// </summary>
        public BrushlessPositionLoopSettingsData Clone()
        {
            return MemberwiseClone() as BrushlessPositionLoopSettingsData;
        }

        /// <summary>
        /// Builds a new object on each call and neither reads nor changes this instance; Index and
        /// VelocityFeedForward start at 0, and the other eight values take fixed non-zero numbers.
        /// </summary>
        public BrushlessPositionLoopSettingsData GetDefaultValues()
        {
            return new BrushlessPositionLoopSettingsData
            {
                AccelerationFeedForward = 1000,
                DerivativeGain = 600,
                DerivativeRecalculationTime = 5,
                FactorForOutput = 3277,
                Index = 0,
                IntegralGain = 175,
                IntegralLimit = 80000,
                PositionErrorLimit = 65535,
                ProportionalGain = 65,
                VelocityFeedForward = 0,
            };
        }

        /// <summary>
        /// This overload takes the concrete type and does not override object.Equals, so it runs
        /// only when the argument's static type is BrushlessPositionLoopSettingsData; two sets
        /// match only when all ten values, Index included, are equal.
        /// </summary>
        public bool Equals(BrushlessPositionLoopSettingsData that)
        {
            return
                that.AccelerationFeedForward == AccelerationFeedForward &&
                that.DerivativeGain == DerivativeGain &&
                that.DerivativeRecalculationTime == DerivativeRecalculationTime &&
                that.FactorForOutput == FactorForOutput &&
                that.Index == Index &&
                that.IntegralGain == IntegralGain &&
                that.IntegralLimit == IntegralLimit &&
                that.PositionErrorLimit == PositionErrorLimit &&
                that.ProportionalGain == ProportionalGain &&
                that.VelocityFeedForward == VelocityFeedForward;
        }
    }
}
