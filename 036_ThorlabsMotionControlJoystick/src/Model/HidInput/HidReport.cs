/*
 * Holds one HID report as a report id plus a fixed-size data buffer, along with the read status it
 * came from. The device-data constructor takes the id from the first received byte and fills the
 * buffer from the received bytes. GetBytes rebuilds an array with the id prepended. Exists marks
 * whether the report has content, and setting the id or data also sets it.
 */
namespace Thorlabs.MotionControl.Joystick.Model.HidInput
{
    using System;

    internal class HidReport
    {
        private byte _reportId;

        private readonly HidDeviceData.ReadStatus _status;

        private byte[] _data = new byte[0];

        #region Constructors
        /// <summary>
        /// Creates a zeroed buffer of reportSize bytes; Exists stays false.
        /// </summary>
        public HidReport(int reportSize)
        {
            Array.Resize(ref _data, reportSize);
        }

        public HidReport(int reportSize, HidDeviceData deviceData)
        {
            _status = deviceData.Status;
            Array.Resize(ref _data, reportSize);

            if (deviceData.Data != null)
            {
                if (deviceData.Data.Length > 0)
                {
                    _reportId = deviceData.Data[0];
                    Exists = true;
                    // A single-byte read sets only the id, and the buffer stays zeroed.
                    if (deviceData.Data.Length > 1)
                    {
                        int copySize = reportSize;
                        if (deviceData.Data.Length < reportSize)
                            copySize = deviceData.Data.Length;
                        // Copying starts at index 0, including the id byte, and takes at most
                        // reportSize bytes; for example, 9 received bytes into an 8-byte buffer
                        // keep bytes 0–7.
                        Array.Copy(deviceData.Data, 0, _data, 0, copySize);
                    }
                }
                else
                {
                    Exists = false;
                }
            }
            else
            {
                Exists = false;
            }
        }
        #endregion

        #region Public Properties

        public bool Exists { get; private set; }

        public HidDeviceData.ReadStatus ReadStatus
        {
            get { return _status; }
        }

        public byte ReportId
        {
            get { return _reportId; }
            set { _reportId = value; Exists = true; }
        }

        public byte[] Data
        {
            get { return _data; }
            set { _data = value; Exists = true; }
        }
        #endregion

        #region Public Methods

        public byte[] GetBytes()
        {
            byte[] report = null;
            // The result is one byte longer than the data, with the id at index 0.
            Array.Resize(ref report, (_data.Length + 1));
            report[0] = _reportId;
            Array.Copy(_data, 0, report, 1, (_data.Length));
            return report;
        }
        #endregion
    }
}
