/*
 * Defines a bit-flag set naming which motor settings changed, and an event-argument object that
 * carries that set with an untyped payload, both fixed at construction and read-only afterwards.
 */
using System;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    /// <summary>
    /// All equals 7, the OR of the three single-bit values, so a handler should test individual
    /// bits rather than compare for equality.
    /// </summary>
    [Flags]
    public enum UpdateNotificationTypes { JogParameters = 1, VelocityParameters = 2, RotationMode = 4, All = 7 }

    public class UpdateNotificationEventArgs : EventArgs
    {
        private UpdateNotificationTypes _type;
        private Object _data;

        public UpdateNotificationEventArgs(UpdateNotificationTypes type, Object data)
        {
            _type = type;
            _data = data;
        }

        public UpdateNotificationTypes Type
        {
            get { return _type; }
        }

        public Object Data
        {
            get { return _data; }
        }
    }
}
