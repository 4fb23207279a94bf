/*
 * Holds laser status as flags in a bit word kept by StatusBase, plus plain numeric readings. Each
 * bool property reads or writes its own mask through IsSet and Set, and the simulators copy the
 * resulting word into their reports as Status. Bits 0–3 are shared by all lasers.
 * LaserSourceStatus uses bits 4–6 for display units, and LaserDiodeStatus uses bits 4–15 for TIA
 * range, polarity and the diode status flags. The two subclasses assign different meanings to the
 * same low bits.
 */
using System;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    public class LaserStatus : StatusBase
    {
        /// <summary>
        /// Each mask is a single bit, so setting one flag leaves the others unchanged.
        /// </summary>
        private const uint IsLaserEnabledMask = 1u << 0;
        private const uint IsKeyEnabledMask = 1u << 1;
        private const uint LaserControlMask = 1u << 2;
        private const uint IsSafetyInterlockMask = 1u << 3;
        // error bits
        private const uint IsErrorkMask = 1u << 30|1u<<3;

        /// <summary>
        /// maxCurrent is stored as given and is not checked against LaserCurrent.
        /// </summary>
        public LaserStatus(double maxCurrent)
        {
            IsClosedLoop = false;
            IsKeyEnabled = true;
            IsLaserEnabled = false;
            IsError = false;
            // Assigned after IsError, whose mask also includes bit 3. This order leaves the
            // interlock bit set, and swapping the two lines would clear it.
            IsSafetyInterlock = true;
            LaserCurrent = 0;
            MaxCurrent = maxCurrent;
        }

        public bool IsLaserEnabled
        {
            get { return IsSet(IsLaserEnabledMask); }
            set { Set(IsLaserEnabledMask, value); }
        }

        public bool IsKeyEnabled
        {
            get { return IsSet(IsKeyEnabledMask); }
            set { Set(IsKeyEnabledMask, value); }
        }

        public bool IsClosedLoop
        {
            get { return IsSet(LaserControlMask); }
            set { Set(LaserControlMask, value); }
        }

        public bool IsSafetyInterlock
        {
            get { return IsSet(IsSafetyInterlockMask); }
            set { Set(IsSafetyInterlockMask, value); }
        }

        public bool IsError
        {
            get { return IsSet(IsErrorkMask); }
            set { Set(IsErrorkMask, value); }
        }

        /// <summary>
        /// Raw count that the simulators clamp to 0–32767 before storing.
        /// </summary>
        public Int16 LaserCurrent { get; set; }

        public Double MaxCurrent { get; set; }
     

    }

    /// <summary>
    /// Adds display-unit flags and a power reading. The base maximum current is fixed at 200
    /// whatever the caller passes.
    /// </summary>
    public class LaserSourceStatus : LaserStatus
    {
        private const uint IsModemAMask = 1u << 4;
        private const uint IsModemWMask = 1u << 5;
        private const uint IsModedbMask = 1u << 6;

        /// <summary>
        /// Passed to the base as MaxCurrent. The constructor argument sets MaxPower instead.
        /// </summary>
        private const double MAX_LASER_CURRENT = 200.0;

        public LaserSourceStatus(double maxLaserPower) : base(MAX_LASER_CURRENT)
        {
            // Starts in current display mode, with exactly one of the three unit flags set.
            IsCurrent = true;
            IsPower = false;
            IsDB = false;
            LaserPower = 0;
            MaxPower = maxLaserPower;
        }

        public bool IsCurrent
        {
            get { return IsSet(IsModemAMask); }
            set { Set(IsModemAMask, value); }
        }

        public bool IsPower
        {
            get { return IsSet(IsModemWMask); }
            set { Set(IsModemWMask, value); }
        }

        public bool IsDB
        {
            get { return IsSet(IsModedbMask); }
            set { Set(IsModedbMask, value); }
        }

        /// <summary>
        /// Set by LaserSourceSimulator.SimulatePowerSetPoint. Each timer tick derives LaserCurrent
        /// from it.
        /// </summary>
        public Int16 LaserPower { get; set; }

        public Double MaxPower { get; set; }
    }

    /// <summary>
    /// Adds TIA range, polarity and diode status flags, plus voltage and photocurrent readings. It
    /// starts on the 10 uA range with the power supply flagged OK.
    /// </summary>
    public class LaserDiodeStatus : LaserStatus
    {
        /// <summary>
        /// Bits 4–7 are one flag per TIA range. The constructor sets only the first of them.
        /// </summary>
        private const uint IsTIA10uAMask = 1u << 4;
        private const uint IsTIA100uAMask = 1u << 5;
        private const uint IsTIA1mAMask = 1u << 6;
        private const uint IsTIA10mAMask = 1u << 7;
        private const uint IsLaserDiodePolarityMask = 1u << 8;
        private const uint IsIsExternalSMSMask = 1u << 9;
        // status bits
        private const uint IsOpenCircuitMask = 1u << 11;
        private const uint IsPSUOkMask = 1u << 12;

        /// <summary>
        /// Bits 13–15 are driven by LaserDiodeSimulator's timer callback, and all three are forced
        /// off whenever TIA simulation is inactive.
        /// </summary>
        private const uint IsTIAOverrangeMask = 1u << 13;
        private const uint IsTIAUnderrangeMask = 1u << 14;
        private const uint IsTIAFindGainMask = 1u << 15;

        public LaserDiodeStatus(double maxCurrent) : base(maxCurrent)
        {
            IsTIA10ub = true;
            IsTIA100uA = false;
            IsTIA1mA = false;
            IsTIA10mA = false;
            IsLaserDiodePolarity = true;
            IsOpenCircuit = false;
            IsPSUOk = true;
            IsTIAOverrange = false;
            IsTIAUnderrange = false;
            IsTIAFindingGain = false;
            LaserVoltage = 0;
            PhotoCurrent = 0;
        }

        public bool IsTIA10ub
        {
            get { return IsSet(IsTIA10uAMask); }
            set { Set(IsTIA10uAMask, value); }
        }

        public bool IsTIA100uA
        {
            get { return IsSet(IsTIA100uAMask); }
            set { Set(IsTIA100uAMask, value); }
        }

        public bool IsTIA1mA
        {
            get { return IsSet(IsTIA1mAMask); }
            set { Set(IsTIA1mAMask, value); }
        }

        public bool IsTIA10mA
        {
            get { return IsSet(IsTIA10mAMask); }
            set { Set(IsTIA10mAMask, value); }
        }

        public bool IsLaserDiodePolarity
        {
            get { return IsSet(IsLaserDiodePolarityMask); }
            set { Set(IsLaserDiodePolarityMask, value); }
        }


        public bool IsIsExternalSMS
        {
            get { return IsSet(IsIsExternalSMSMask); }
            set { Set(IsIsExternalSMSMask, value); }
        }

        // status bits 
        public bool IsOpenCircuit
        {
            get { return IsSet(IsOpenCircuitMask); }
            set { Set(IsOpenCircuitMask, value); }
        }

        public bool IsPSUOk
        {
            get { return IsSet(IsPSUOkMask); }
            set { Set(IsPSUOkMask, value); }
        }

        public bool IsTIAOverrange
        {
            get { return IsSet(IsTIAOverrangeMask); }
            set { Set(IsTIAOverrangeMask, value); }
        }

        public bool IsTIAUnderrange
        {
            get { return IsSet(IsTIAUnderrangeMask); }
            set { Set(IsTIAUnderrangeMask, value); }
        }

        public bool IsTIAFindingGain
        {
            get { return IsSet(IsTIAFindGainMask); }
            set { Set(IsTIAFindGainMask, value); }
        }

        /// <summary>
        /// The timer recomputes it as 600 plus a quarter of the photocurrent.
        /// </summary>
        public Int16 LaserVoltage { get; set; }

        /// <summary>
        /// The timer recomputes it from LaserCurrent plus noise, clamped to 0–32767.
        /// </summary>
        public Int16 PhotoCurrent { get; set; }
    }
}
