/*
 * Holds the five closed-loop values for a PDXC2 piezo device as unsigned integers with plain
 * get/set properties: Differential, Integral, Proportional, RefSpeed and Acceleration.
 * GetDefaultValues returns a new all-zero instance and leaves the instance it is called on
 * unchanged. Clone makes a memberwise copy, and because every field is a uint, the copy shares no
 * state with the original.
 */
using Thorlabs.MotionControl.PrivateInternal.Internal;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo.PDXC2
{
    public class ClosedLoopData : IDefaultValueProvider<ClosedLoopData>, ICloneable<ClosedLoopData>
    {
        private uint _differential;
        private uint _integral;
        private uint _proportional;
        private uint _refSpeed;
        private uint _acceleration;

        public uint Differential
        {
            get => _differential;
            set => _differential = value;
        }

        public uint Integral
        {
            get => _integral;
            set => _integral = value;
        }

        public uint Proportional
        {
            get => _proportional;
            set => _proportional = value;
        }

        public uint RefSpeed
        {
            get => _refSpeed;
            set => _refSpeed = value;
        }

        public uint Acceleration
        {
            get => _acceleration;
            set => _acceleration = value;
        }

        public ClosedLoopData GetDefaultValues()
        {
            return new ClosedLoopData
            {
                Acceleration = 0,
                Differential = 0,
                Integral = 0,
                Proportional = 0,
                RefSpeed = 0
            };
        }

        public ClosedLoopData Clone()
        {
            return MemberwiseClone() as ClosedLoopData;
        }
    }
}
