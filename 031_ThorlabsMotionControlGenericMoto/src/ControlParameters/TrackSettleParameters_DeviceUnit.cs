using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    public class TrackSettleParameters_DeviceUnit
    {
        /// <summary>
        /// Converts from TrackSettleParameters to TrackSettleParameters_DeviceUnit from physical units to device units
        /// </summary>
        /// <param name="trackSettleParameters">trackSettleParameters measured in real-world units</param>
        /// <param name="deviceUnitConverter"></param>
        public TrackSettleParameters_DeviceUnit(TrackSettleParameters trackSettleParameters, DeviceUnitConverter deviceUnitConverter)
        {
            // The converted length is narrowed to short; a real value whose device count exceeds
            // the short range will not survive the cast intact.
            this._settledError = (short)deviceUnitConverter.RealToDeviceUnit(trackSettleParameters.SettledError, DeviceUnitConverter.UnitType.Length, true);
            this._maxTrackingError = (short)deviceUnitConverter.RealToDeviceUnit(trackSettleParameters.MaxTrackingError, DeviceUnitConverter.UnitType.Length, true);
            // Time already uses device units on both sides, so it passes through unconverted.
            this._time = trackSettleParameters.Time;
        }

        /// <summary>
        /// Clone a TrackSettleParameters
        /// </summary>
        /// <param name="trackSettleParameters">The TrackSettleParameters to be clone</param>
        public TrackSettleParameters_DeviceUnit(TrackSettleParameters_DeviceUnit trackSettleParameters)
        {
            // The clone copies the three short values by value, so the two objects do not share
            // state.
            this._maxTrackingError = trackSettleParameters._maxTrackingError;
            this._time = trackSettleParameters._time;
            this._settledError = trackSettleParameters._settledError;
        }

        /// <summary>
        /// Initialize a new TrackSettleParameters in device units
        /// </summary>
        public TrackSettleParameters_DeviceUnit()
        {
        }

        /// <summary>
        /// These fields hold raw controller counts, the form sent to the device.
        /// </summary>
        private short _time;
        private short _maxTrackingError;
        private short _settledError;

        public short Time
        {
            get { return _time; }
            set { _time = value; }
        }

        public short SettledError
        {
            get { return _settledError; }
            set { _settledError = value; }
        }

        public short MaxTrackingError
        {
            get { return _maxTrackingError; }
            set { _maxTrackingError = value; }
        }
    }
}
