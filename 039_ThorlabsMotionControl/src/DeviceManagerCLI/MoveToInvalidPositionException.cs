/*
 * Device exception that also records the decimal position a move was refused for, and carries that
 * position through binary serialization, error logging and the Details map. The serialization
 * constructor and GetObjectData must use the same "Position" key, or deserialization cannot find
 * the value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    [Serializable]
    public class MoveToInvalidPositionException : DeviceException
    {
        private decimal _position;
        #region Constructors
        /// <summary>
        /// Used by the serialization formatter; the base restores the shared exception fields, then
        /// the position is read back under the key GetObjectData wrote.
        /// </summary>
        protected MoveToInvalidPositionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            decimal position = info.GetDecimal("Position");
            _position = position;
        }
        public MoveToInvalidPositionException(string deviceID, string funcName, decimal position, string message) : base(deviceID, funcName, message)
        {
            _position = position;
        }
        public MoveToInvalidPositionException(string deviceID, string funcName, decimal position) : base(deviceID, funcName, "Cannot move to requested position")
        {
            _position = position;
        }
        #endregion

        #region properties
        public decimal Position { get { return _position; } }
        #endregion

        #region Exception Methods

        /// <summary>
        /// Builds a caller map of the function name and position, then records an error on the
        /// default event logger with the device ID as source and a fixed caption.
        /// </summary>
        public override void LogException()
        {
            // Get the caller map
            Dictionary<string, object> callerMap = new Dictionary<string, object>();
            string tempStr = FunctionName; callerMap["Function Name"] = tempStr;
            decimal tempDec = Position; callerMap["Position"] = tempDec;
            // get device ID
            string logSource = DeviceID;
            // Get the error caption (i.e. error category)
            string errorCaption = "Device Move To Error";
            // Get the error message
            string errorMessage = this.Message;

            // Log the error
            EventLogManager.DefaultLogger.RecordError(logSource, errorCaption, errorMessage, callerMap, null);
        }
        #endregion
        #region ISerializable Overrides
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base data is written first so the shared exception fields are stored alongside the
            // added position.
            base.GetObjectData(info, context);
            info.AddValue("Position", _position);
        }


        public override Dictionary<string, object> Details()
        {
            Dictionary<string, object> mapping = base.Details();
            // Dictionary.Add throws if the base map already has a "Position" key, so base classes
            // must not use that name.
            mapping.Add("Position", Position);
            return mapping;
        }

        #endregion
    }

}
