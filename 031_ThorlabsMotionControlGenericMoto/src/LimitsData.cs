using System;
using System.Text;


using Thorlabs.MotionControl.GenericMotorCLI.Settings;


namespace Thorlabs.MotionControl.GenericMotorCLI
{
    /// <summary> The limits of a movement. </summary>
    public partial class LimitsData
    {
        /// <summary> The minimum value. </summary>
        private int _minValue;

        /// <summary> The maximum value. </summary>
        private int _maxValue;

        /// <summary> The tolerance value - used when looking at position. </summary>
        private int _tolerance;

        /// <summary> The mode. </summary>
        private RotationSettings.RotationModes _mode;

        /// <summary> The direction. </summary>
        private RotationSettings.RotationDirections _direction;

        /// <summary>
        /// The only policy that makes IsValidPosition enforce the limits is DisallowIllegalMoves.
        /// </summary>
        private LimitSettings.LimitsSoftwareApproachPolicies _limitsSoftwareApproachPolicy;

        /// <summary> Initializes a new instance of the <see cref="LimitsData"/> class.</summary>
        /// <param name="source">The source.</param>
        public unsafe LimitsData(Thorlabs.MotionControl.GenericMotor.CLimitsData* source)
        {
            // All six values are read through the native struct pointer, which must stay valid
            // until this constructor returns.
            _minValue = GetMinValue(source);

            _maxValue = GetMaxValue(source);

            _tolerance = GetTolerance(source);

            _mode = (RotationSettings.RotationModes)GetMode(source);

            _direction = (RotationSettings.RotationDirections)GetDirectionts(source);

            _limitsSoftwareApproachPolicy = (LimitSettings.LimitsSoftwareApproachPolicies)GetLimitsSoftwareApproachPolicy(source);
        }

        /// <summary> Initializes a new instance of the <see cref="LimitsData"/> class.</summary>
        /// <param name="source">The source.</param>
        public LimitsData(LimitsData source)
        {
            _minValue = source._minValue;
            _maxValue = source._maxValue;
            _tolerance = source._tolerance;
            _mode = source._mode;
            _direction = source._direction;
            _limitsSoftwareApproachPolicy = source._limitsSoftwareApproachPolicy;
        }

        /// <summary> Initializes a new instance of the <see cref="LimitsData"/> class.</summary>
        public LimitsData()
        {
            _minValue = 0;
            _maxValue = 0;
            _tolerance = 0;
            _mode = RotationSettings.RotationModes.LinearRange;
            _direction = RotationSettings.RotationDirections.Quickest;
            // With min and max both zero, min >= max holds, so IsValidPosition accepts every
            // position until real limits are set.
            _limitsSoftwareApproachPolicy = LimitSettings.LimitsSoftwareApproachPolicies.DisallowIllegalMoves;
        }

        /// <summary> Comparison operator.</summary>
        /// <param name="obj"> The object to be compared.</param>
        /// <returns>True if they are equal, false otherwise.</returns>
        public bool op_Equality(LimitsData obj)
        {
            // Equality ignores the tolerance and the policy, so two limits that differ only in
            // those fields compare equal. A null argument throws.
            if (obj._minValue == _minValue && obj._maxValue == _maxValue && obj._mode == _mode && obj._direction == _direction)
            {
                return true;
            }

            return false;
        }

        /// <summary> Comparison operator.</summary>
        /// <param name="obj">The object to be compared.</param>
        /// <returns>True if they are different, false otherwise.</returns>
        public bool op_Inequality(LimitsData obj)
        {
            // Always the exact negation of op_Equality, using the same four fields.
            return !(obj._minValue == _minValue && obj._maxValue == _maxValue && obj._mode == _mode && obj._direction == _direction);
        }

        /// <summary> Gets the minimum value in DU.</summary>
        public int MinValue
        {
            get { return _minValue; }
        }

        /// <summary> Gets the maximum value in DU.</summary>
        public int MaxValue
        {
            get { return _maxValue; }
        }

        public LimitSettings.LimitsSoftwareApproachPolicies LimitsSoftwareApproachPolicy
        {
            get { return _limitsSoftwareApproachPolicy; }
        }

        /// <summary> Gets the mode.</summary>
        public RotationSettings.RotationModes Mode
        {
            get { return _mode; }
        }

        /// <summary> Gets the direction.</summary>
        public RotationSettings.RotationDirections Direction
        {
            get { return _direction; }
        }

        /// <summary> Determine if a given position permits continuous movement.</summary>
        /// <param name="position"> The position in DU.</param>
        /// <param name="forwards"> True if moving forwards.</param>
        /// <returns>True if continuous movement is possible.</returns>
        public bool CanMoveContinuous(int position, bool forwards)
        {
            // Rotational modes always allow continuous movement; any mode not listed is treated as
            // a linear range.
            switch (_mode)
            {
                case RotationSettings.RotationModes.RotationalUnlimited:
                case RotationSettings.RotationModes.RotationalRange:
                    return true;

                case RotationSettings.RotationModes.LinearRange:
                default:
                    if (forwards)
                    {
                        // Strict comparison: at exactly the maximum, no further forward movement
                        // is allowed. For example, with max 1000, position 1000 returns false.
                        return position < _maxValue;
                    }
                    else
                    {
                        return position > _minValue;
                    }
            }
        }

        /// <summary> Determine if a given position is valid.</summary>
        /// <param name="position"> The position</param>
        /// <param name="positionType">Type of the position. Encoder is DU, otherwise real.</param>
        /// <returns> True if it succeeds, false if it fails.</returns>
        public bool IsValidPosition(int position, GenericMotor.PositionType positionType)
        {
            // RotationalRange drops through to the range check for non-encoder positions.
            switch (_mode)
            {
                case RotationSettings.RotationModes.RotationalUnlimited:
                    return true;
                
                case RotationSettings.RotationModes.RotationalRange:
                    if (positionType == GenericMotor.PositionType.Encoder)
                    {
                        return true;
                    }

                    break;
            }

            int min = _minValue;
            int max = _maxValue;

            // do not permit position check if no limit set.
            if (min >= max)
            {
                return true;
            }

            var policy = _limitsSoftwareApproachPolicy;

            // Only DisallowIllegalMoves reaches the range check; partial and unrestricted policies
            // accept every position.
            if (policy != LimitSettings.LimitsSoftwareApproachPolicies.AllowAllMoves &&
                policy != LimitSettings.LimitsSoftwareApproachPolicies.AllowPartialMoves)
            {
                if (positionType == GenericMotor.PositionType.Encoder)
                {
                    var tol = _tolerance;
                    // Encoder positions get the tolerance margin on both sides. For example, with
                    // min 0, max 1000 and tolerance 5, the accepted range is -5 to 1005.
                    return position >= (min - tol) && position <= (tol + max);
                }

                return position >= min && position <= max;
            }

            return true;
        }
    }
}
