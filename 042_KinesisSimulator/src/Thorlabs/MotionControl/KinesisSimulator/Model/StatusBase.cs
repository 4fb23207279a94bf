using System;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    /// <summary>
    /// A 32-bit status word manipulated by bit masks; it starts at zero.
    /// </summary>
    public class StatusBase
    {
        //Fields
        private UInt32 _status;
        //Constructor
        protected StatusBase()
        {
            _status = 0x00000000;
        }

        //Public Properties
        public UInt32 Status
        {
            get { return _status; }
            set { _status = value; }
        }

        //Method to set a bit within a status variable
        public void SetBit(UInt32 mask)
        {
            _status |= mask;
        }

        //Method to clear a bit within a status variable
        public void ClearBit(UInt32 mask)
        {
            _status &= ~mask;
        }

        //Method to test a bit within a status variable
        public bool IsSet(UInt32 mask)
        {
            // True only when every bit in the mask is set. For example, with status 0x01 and mask
            // 0x03 the result is false.
            return (_status & mask) == mask;
        }

        public void Set(UInt32 mask, bool b)
        {
            if (b)
            {
                _status |= mask;
            }
            else
            {
                _status &= ~mask;
            }

        }
    }
}
