/*
 * Holds one status reading: the raw status word, plus the output voltage, position and percentage
 * travel read alongside it. Each flag is decoded from the stored word on every access. The
 * benchtop subclass adds the active bit and the output range.
 */
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    /// <summary>
    /// Snapshot of a status word with the output voltage, position and travel it came with.
    /// </summary>
    public class PiezoStatus : IPiezoStatus
    {
        /// <summary>
        /// Bits decoded here: 0 actuator fitted, 4 zeroed, 5 zeroing, 8 feedback connected, 10
        /// closed loop and 31 enabled. For example, 0x80000411 reads as fitted, zeroed, closed loop
        /// and enabled.
        /// </summary>
        private uint _status;

        private decimal _voltage;

        private decimal _position;

        private decimal _travelPC;

        /// <summary>
        /// Leaves every field zero, so all flags read false and all values read 0.
        /// </summary>
        public PiezoStatus()
        {
        }

        public PiezoStatus(uint status, decimal voltage, decimal position, decimal travelPC)
        {
            this._status = status;
            this._voltage = voltage;
            this._position = position;
            this._travelPC = travelPC;
        }

        public virtual decimal Voltage
        {
            get { return this._voltage; }
        }

        public virtual decimal Position
        {
            get { return this._position; }
        }

        public virtual decimal TravelPC
        {
            get { return this._travelPC; }
        }

        public virtual uint Status
        {
            get { return this._status; }
        }

        public virtual bool IsActuatorFitted
        {
            // Marshals the bool return as a single byte for native callers; the other flags do the
            // same.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return (this._status & 0x01U) != 0; }
        }

        public virtual bool IsZeroed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return (this._status >> 4 & 1U) > 0U; }
        }

        public virtual bool IsZeroing
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return (this._status >> 5 & 1U) > 0U; }
        }

        public virtual bool IsFeedbackConnected
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return (this._status & 0x100U) != 0; }
        }

        public virtual bool IsClosedLoop
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return (this._status & 0x400U) != 0; }
        }

        public virtual bool IsEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return (this._status & 0x80000000U) != 0; }
        }
    }

    /// <summary>
    /// Status of a benchtop piezo channel: besides the common bits, whether the channel is active
    /// and enabled, and which output range (75, 100 or 150 V) it drives.
    /// </summary>
    public class BenchtopPiezoStatus : PiezoStatus
    {
        /// <summary>
        /// Bit 29 of the status word.
        /// </summary>
        private const uint ActiveMask = 0x20000000;

        private readonly decimal _maxVoltage;

        /// <summary>
        /// maxVoltage is kept apart from the status word; the three range flags compare against it,
        /// not against status bits.
        /// </summary>
        public BenchtopPiezoStatus(uint status, decimal voltage, decimal position, decimal travelPC, decimal maxVoltage)
            : base(status, voltage, position, travelPC)
        {
            _maxVoltage = maxVoltage;
        }

        public bool IsActive
        {
            get { return (Status & ActiveMask) != 0; }
        }

        /// <summary>
        /// Decimal equality ignores scale, so 75.0 matches 75; a maximum such as 120 V sets none of
        /// the three flags.
        /// </summary>
        public bool Is75VoltMax
        {
            get { return _maxVoltage == 75M; }
        }

        public bool Is100VoltMax
        {
            get { return _maxVoltage == 100M; }
        }

        public bool Is150VoltMax
        {
            get { return _maxVoltage == 150M; }
        }
    }
}
