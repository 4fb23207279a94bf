/*
 * Splits a decimal encoder resolution into a whole part and a 16-bit fraction, where the fraction
 * is a count of 1/65536 steps. The constructor rounds the fraction to the nearest step and carries
 * a full 65536 into the whole part. The properties then expose or overwrite the two parts
 * directly.
 */
using System;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    public class EncoderResolutionParameters
    {
        private Int32 _encoderResolutionWholeNumber;
        private UInt16 _encoderResolutionFraction;
        
        public EncoderResolutionParameters(decimal preciseEncoderResolution)
        {
            // The cast truncates toward zero. For example, 2.75 gives a whole part of 2.
            _encoderResolutionWholeNumber = (Int32)preciseEncoderResolution;
            // The subtraction is done in double, so digits of the decimal beyond double precision
            // are lost.
            double fraction = (double)((double)preciseEncoderResolution - (double)_encoderResolutionWholeNumber);
            // The fraction is scaled by 65536 and rounded by adding 0.5. For example, 0.75 gives
            // 49152. A fraction that rounds up to 65536 is masked to 0 and carried into the
            // whole part.
            double scaledFraction = Math.Pow(2, 16) * fraction + 0.5;
            // For example, with 3.99999 the whole part is 3, and the fraction scales to about
            // 65535.34 + 0.5 = 65535.84. That is below 65536, so the fraction becomes 65535 and
            // there is no carry. With 3.999995 the sum exceeds 65536, so the whole part becomes 4
            // and the fraction masks to 0.
            if (scaledFraction >= Math.Pow(2, 16))
            {
                _encoderResolutionWholeNumber++;
            }
            _encoderResolutionFraction = (ushort) ((uint)scaledFraction & UInt16.MaxValue);
        }

        /// <summary>
        /// Both parts start at 0.
        /// </summary>
        public EncoderResolutionParameters()
        {
        }

        public int WholeSteps
        {
            get
            {
                return this._encoderResolutionWholeNumber;
            }
            set
            {
                this._encoderResolutionWholeNumber = value;
            }
        }

        public UInt16 FractionalSteps
        {
            get
            {
                return this._encoderResolutionFraction;
            }
            set
            {
                this._encoderResolutionFraction = value;
            }
        }
    }
}
