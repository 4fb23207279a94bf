/*
 * Native side of the advanced limits. The constructor wraps a bf limits block in a SharedPtr and
 * keeps a unit converter. Each static getter reads one field of such a block: travel mode, travel
 * range, maximum velocity, drive velocity and acceleration, and significant figures for length,
 * velocity and acceleration.
 */
using std;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public partial class AdvancedMotorLimits
    {
        /// <summary>
        /// Takes over the limits block and the converter, both released on dispose.
        /// </summary>
        internal unsafe AdvancedMotorLimits(bf* limits, DeviceUnitConverter unitConverter)
        {
            _nativePtr = new SharedPtr(limits);
            _unitConverter = unitConverter;
        }

        /// <summary>
        /// TravelMode holds 0, 1 or 2 as UpdateDeviceUnitConverter fills it: 0 for device units, 2
        /// for rotational, 1 otherwise.
        /// </summary>
        private static unsafe long Amc_AmcLimits_GetTravelMode(bf* limits) { return limits->TravelMode; }

        private static unsafe double Amc_AmcLimits_GetTravelMin(bf* limits) { return limits->TravelMin; }

        private static unsafe double Amc_AmcLimits_GetTravelMax(bf* limits) { return limits->TravelMax; }

        private static unsafe double Amc_AmcLimits_GetVelocityMax(bf* limits) { return limits->VelocityMax; }

        private static unsafe double Amc_AmcLimits_GetVelocityDriveMax(bf* limits) { return limits->VelocityDriveMax; }

        private static unsafe double Amc_AmcLimits_GetAccelerationMax(bf* limits) { return limits->AccelerationMax; }

        /// <summary>
        /// All three significant-figure fields are filled from the same DisplayDP value, so the
        /// three getters return equal numbers for blocks built there.
        /// </summary>
        private static unsafe int Amc_AmcLimits_GetLengthSigFigs(bf* limits) { return limits->LengthSigFigs; }

        private static unsafe int Amc_AmcLimits_GetVelocitySigFigs(bf* limits) { return limits->VelocitySigFigs; }

        private static unsafe int Amc_AmcLimits_GetAccelerationSigFigs(bf* limits) { return limits->AccelerationSigFigs; }
    }
}
