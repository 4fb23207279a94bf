using System;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    /// <summary>
    /// The PositionInfoStruct class is a read-only class that represents the state of the position as leveraged from a PositionUpdate event or GetPositionInfo call.
    /// </summary>
    public partial class PositionInfoStruct
    {
        private Boolean _isExtended;
        private Boolean _isCalibrated;
        private Int32 _devicePosition;
        private Int64 _position;
        private Int64 _continuousRotationPosition;

        /// <summary>
        /// Copies another PositionInfoStruct to this one.
        /// </summary>
        /// <param name="status"></param>
        public PositionInfoStruct(PositionInfoStruct status)
        {
            // The source must not be null. All fields are value types, so the copy shares no state
            // with the source.
            _isExtended = status._isExtended;
            _isCalibrated = status._isCalibrated;
            _devicePosition = status._devicePosition;
            _position = status._position;
            _continuousRotationPosition = status._continuousRotationPosition;
        }

        /// <summary>
        /// Default constructor. Used to initialize to default state. 
        /// </summary>
        public PositionInfoStruct()
        {
            _isExtended = false;
            _isCalibrated = false;
            _devicePosition = 0;
            _position = 0;
            _continuousRotationPosition = 0;
        }

        /// <summary>
        /// Compares another status object for equivalence to this one or null
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>true or false depending on equivalence</returns>
        public bool op_Equality(PositionInfoStruct obj)
        {
            // A null argument gives false. All five fields must match exactly, including both
            // flags.
            if (obj != null && _isExtended == obj._isExtended && _isCalibrated == obj._isCalibrated && _devicePosition == obj._devicePosition && _position == obj._position && _continuousRotationPosition == obj._continuousRotationPosition)
                return true;
            return false;
        }

        /// <summary>
        /// Compares another status object for equivalence to or null
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>true or false depending on equivalence</returns>
        public bool op_Inequality(PositionInfoStruct obj)
        {
            // This returns true for null.
            return !(op_Equality(obj));
        }

        /// <summary>
        /// This is the device position (native position units).
        /// </summary>
        public int DevicePosition
        {
            get { return _devicePosition; }
        }

        /// <summary>
        /// This is the continuous rotation position.
        /// </summary>
        public long ContinuousRotationPosition
        {
            get { return _continuousRotationPosition; }
        }

        /// <summary>
        /// Boolean indicating device is calibrated.
        /// </summary>
        public bool IsCalibrated
        {
            get { return _isCalibrated; }
        }

        /// <summary>
        /// This is the device position (position in real-wolrd units).
        /// </summary>
        public long Position
        {
            get { return _position; }
        }

        /// <summary>
        /// Boolean indicating device is extended.
        /// </summary>
        public bool IsExtended
        {
            get { return _isExtended; }
        }
    }
}
