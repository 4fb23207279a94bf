namespace Thorlabs.MotionControl.Joystick.Model.HidInput
{
    /// <summary>The bytes of one input report read from a device and how the read ended.</summary>
    internal class HidDeviceData
    {
        public enum ReadStatus
        {
            Success,
            WaitTimedOut,
            WaitFail,
            NoDataRead,
            ReadError,
            NotConnected
        }

        public HidDeviceData(ReadStatus status)
        {
            Data = new byte[0];
            Status = status;
        }

        public HidDeviceData(byte[] data, ReadStatus status)
        {
            Data = data;
            Status = status;
        }

        public byte[] Data { get; private set; }

        public ReadStatus Status { get; private set; }
    }
}
