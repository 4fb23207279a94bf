/*
 * Holds one strain gauge status snapshot: a raw status word, the display mode the reading is in,
 * and the reading itself. A snapshot can be built empty or copied from another. Two instance
 * methods named op_Equality and op_Inequality compare all three fields. IsZeroed and IsZeroing
 * each test a single bit of the status word.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;

using System.Runtime;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;


namespace Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge
{
    public partial class KCubeStrainGaugeStatus : IStrainGaugeStatus
    {
        /// <summary>
        /// Bit flags; bit 4 backs IsZeroed and bit 5 backs IsZeroing.
        /// </summary>
        private uint _status;

        private DisplayModeSettings.TSGDisplayModes _readingMode;

        private decimal _reading;

        /// <summary>
        /// Copies all three fields; a null argument throws NullReferenceException when its fields
        /// are read.
        /// </summary>
        public KCubeStrainGaugeStatus(KCubeStrainGaugeStatus status)
        {
            this._status = status._status;
            this._readingMode = status._readingMode;
            this._reading = status._reading;
        }

        public KCubeStrainGaugeStatus()
        {
            uint num = 0U;
            this._status = num;
            this._readingMode = DisplayModeSettings.TSGDisplayModes.Position;
            // The uint 0 converts to decimal 0, so a new status reads 0 in Position mode with no
            // flags set.
            this._reading = num;
        }

        [SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool op_Equality(KCubeStrainGaugeStatus status)
        {
            // A null argument gives false; otherwise all three fields must match.
            return status != null && status._status == this._status && status._reading == this._reading && status._readingMode == this._readingMode;
        }

        [SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public bool op_Inequality(KCubeStrainGaugeStatus status)
        {
            // The exact negation of op_Equality, so a null argument gives true.
            return !(status != null && status._status == this._status && !(status._reading != this._reading) && status._readingMode == this._readingMode);
        }

        public virtual decimal Reading
        {
            get
            {
                return this._reading;
            }
        }

        public virtual DisplayModeSettings.TSGDisplayModes ReadingMode
        {
            get
            {
                return this._readingMode;
            }
        }

        public virtual uint Status
        {
            get
            {
                return this._status;
            }
        }

        public virtual bool IsZeroed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Bit 4: status 0x10 gives true, while 0x20 gives false here but true for
                // IsZeroing.
                return (this._status >> 4 & 1U) > 0U;
            }
        }

        public virtual bool IsZeroing
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (this._status >> 5 & 1U) > 0U;
            }
        }


    }
}
