using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Formatters;
using System.Security.Permissions;
using System.Runtime.Serialization;
using Thorlabs.MotionControl.DeviceSupport;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{

    /// <summary>
    /// An exception for a device.
    /// This is typically thrown by the underlying implementation.
    /// It provides information about the device ID, the serial no, the function nme and error number.
    /// </summary>
    [Serializable()]
    public partial class DeviceException : System.Exception
    {
        #region Constructors

        /// <summary>
        /// Deserialization constructor. The keys read here must match those written in
        /// GetObjectData, or the Get calls throw SerializationException.
        /// </summary>
        protected DeviceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null) throw new System.ArgumentNullException("info");

            _deviceID = info.GetString("DeviceID");
            _funcName = info.GetString("FuncName");
            _serialNo = info.GetInt32("SerialNo");

        }

        /// <summary>
        /// The serial number is never passed in. It is always derived from deviceID.
        /// </summary>
        protected DeviceException(string deviceID, string funcName, String message, Exception inner)
            : base(message, inner)
        {
            _deviceID = deviceID;
            _funcName = funcName;
            // deviceID must not be null, because ToSerialNo calls IndexOf on it.
            _serialNo = ToSerialNo(deviceID);
        }

        protected DeviceException(string deviceID, string funcName, String message)
            : base(message)
        {
            _deviceID = deviceID;
            _funcName = funcName;
            _serialNo = ToSerialNo(deviceID);
        }

        protected DeviceException(string deviceID, string funcName)
        {
            _deviceID = deviceID;
            _funcName = funcName;
            _serialNo = ToSerialNo(deviceID);
        }
        #endregion

        /// <summary>
        /// The base records under category "Command Error". Subclasses override only to change that
        /// category or add entries. The serial number is not among the logged entries.
        /// </summary>
        public virtual void LogException()
        {
            Dictionary<String, Object> entries = new Dictionary<String, Object>();
            entries["Function Name"] = FunctionName;
            EventLogManager.DefaultLogger.RecordError(DeviceID, "Command Error", Message, entries, null);
        }

        #region Properties

        public int SerialNo
        {
            get { return _serialNo; }
        }

        public string DeviceID
        {
            get { return _deviceID; }
        }

        public string FunctionName
        {
            get { return _funcName; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a new dictionary with three fixed keys. Subclasses add to it, so they must not
        /// reuse these keys, or Add throws ArgumentException.
        /// </summary>
        public virtual Dictionary<String, Object> Details()
        {
            Dictionary<String, Object> entries = new Dictionary<string, object>();
            entries.Add("Serial No", SerialNo);
            entries.Add("Device ID", DeviceID);
            entries.Add("Function", FunctionName);
            return entries;
        }

        /// <summary>
        /// Get information in a format that can be used for serialization for .Net serialization.
        /// </summary>
        /// <param name="info">Information for serialization</param>
        /// <param name="context">The context to serialize within.</param>
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base exception data is written first, then the three device fields. The key names
            // are shared with the deserialization constructor.
            base.GetObjectData(info, context);
            if (info == null) throw new System.ArgumentNullException("info");

            info.AddValue("DeviceID", _deviceID);
            info.AddValue("FuncName", _funcName);
            info.AddValue("SerialNo", _serialNo);
        }

        /// <summary>
        /// Converts a string to a device serial no.
        /// Typical conversion arises from the device serial no of a form 123456-7
        /// </summary>
        /// <param name="deviceID">The device id.</param>
        /// <returns>The serial number as an integer.</returns>
        private int ToSerialNo(string deviceID)
        {
            // Only the text before the first hyphen is parsed. For example, "123456-7" gives
            // 123456 and "83000123" gives 83000123.
            var hyphenPos = deviceID.IndexOf("-");
            if (hyphenPos >= 0) deviceID = deviceID.Substring(0, hyphenPos);
            int val;
            // Any text that does not parse as an int yields 0. That covers letters and also values
            // above int.MaxValue, such as "99999999999".
            return int.TryParse(deviceID, out val) ? val : 0;
        }

        #endregion
        #region private members
        /// <summary>
        /// Set only in the constructors. It is stored and serialized as Int32.
        /// </summary>
        int _serialNo;
        string _deviceID;
        string _funcName;
        #endregion


    }

    /// <summary>
    /// An exception for a device that has invalid parameter sent.
    /// This is typically thrown by the underlying implementation.
    /// It provides information about the device ID, the serial no, the function nme and error number.
    /// </summary>
    [Serializable()]
    public class DeviceInvalidParameterException : DeviceException
    {
        #region Constructors

        public DeviceInvalidParameterException(String deviceID, String funcName)
            : base(deviceID, funcName, "Invalid parameter sent to device")
        {
        }
        #endregion

        /// <summary>
        /// Same entries as the base. Only the category passed to RecordError differs.
        /// </summary>
        public override void LogException()
        {
            Dictionary<String, Object> entries = new Dictionary<String, Object>();
            entries["Function Name"] = FunctionName;
            EventLogManager.DefaultLogger.RecordError(DeviceID, "Move Error", Message, entries, null);
        }
    }

    /// <summary>
    /// An exception for a device that has not been homed
    /// This is typically thrown by the underlying implementation.
    /// It provides information about the device ID, the serial no, the function nme and error number.
    /// </summary>
    [Serializable()]
    public class DeviceNotHomedException : DeviceException
    {
        #region Constructors

        public DeviceNotHomedException(string deviceID, string funcName)
            : base(deviceID, funcName, "Device not homed")
        {
        }
        #endregion

        /// <summary>
        /// Logged under "Move Error", like the other motion exceptions below.
        /// </summary>
        public override void LogException()
        {
            Dictionary<String, Object> entries = new Dictionary<String, Object>();
            entries["Function Name"] = FunctionName;
            EventLogManager.DefaultLogger.RecordError(DeviceID, "Move Error", Message, entries, null);
        }
    }

    /// <summary>
    /// An exception for a device that is already moving.
    /// This is typically thrown by the underlying implementation.
    /// It provides information about the device ID, the serial no, the function nme and error number.
    /// </summary>
    [Serializable()]
    public class DeviceMovingException : DeviceException
    {
        #region Constructors

        public DeviceMovingException(string deviceID, string funcName)
            : base(deviceID, funcName, "Device already moving")
        {
        }
        #endregion

        public override void LogException()
        {
            Dictionary<String, Object> entries = new Dictionary<String, Object>();
            entries["Function Name"] = FunctionName;
            EventLogManager.DefaultLogger.RecordError(DeviceID, "Move Error", Message, entries, null);
        }
    }

    /// <summary>
    /// An exception for a device that has an invalid velocity defined.
    /// This is typically thrown by the underlying implementation.
    /// It provides information about the device ID, the serial no, the function nme and error number.
    /// </summary>
    [Serializable()]
    public class InvalidVelocityException : DeviceException
    {
        #region Constructors

        public InvalidVelocityException(string deviceID, string funcName)
            : base(deviceID, funcName, "Invalid velocity defined")
        {

        }
        #endregion

        public override void LogException()
        {
            Dictionary<String, Object> entries = new Dictionary<String, Object>();
            entries["Function Name"] = FunctionName;
            EventLogManager.DefaultLogger.RecordError(DeviceID, "Move Error", Message, entries, null);
        }
    }

    /// <summary>
    /// An exception for a device that has an invalid position defined.
    /// This is typically thrown by the underlying implementation.
    /// It provides information about the device ID, the serial no, the function nme and error number.
    /// </summary>
    [Serializable()]
    public class InvalidPositionException : DeviceException
    {
        #region Constructors

        public InvalidPositionException(string deviceID, string funcName)
            : base(deviceID, funcName, "Invalid position defined")
        {

        }
        #endregion

        public override void LogException()
        {
            Dictionary<String, Object> entries = new Dictionary<String, Object>();
            entries["Function Name"] = FunctionName;
            EventLogManager.DefaultLogger.RecordError(DeviceID, "Move Error", Message, entries, null);
        }
    }

    /// <summary>
    /// An exception for a device that has no motor parameters available (motor settings available).
    /// This is typically thrown by the underlying implementation.
    /// It provides information about the device ID, the serial no, the function nme and error number.
    /// </summary>
    [Serializable()]
    public class NoMotorParamsAvailableException : DeviceException
    {
        #region Constructors

        public NoMotorParamsAvailableException(string deviceID, string funcName)
            : base(deviceID, funcName, "No motor parameters available")
        {

        }
        #endregion

        public override void LogException()
        {
            Dictionary<String, Object> entries = new Dictionary<String, Object>();
            entries["Function Name"] = FunctionName;
            EventLogManager.DefaultLogger.RecordError(DeviceID, "Move Error", Message, entries, null);
        }
    }

    /// <summary>
    /// An exception for a device that could not complete a move in time.
    /// This is typically thrown by the underlying implementation.
    /// It provides information about the device ID, the serial no, the function nme and error number.
    /// </summary>
    [Serializable()]
    public class MoveTimeoutException : DeviceException
    {
        #region Constructors

        public MoveTimeoutException(string deviceID, string funcName)
            : base(deviceID, funcName, "Move failed to complete in time")
        {

        }
        #endregion

        public override void LogException()
        {
            Dictionary<String, Object> entries = new Dictionary<String, Object>();
            entries["Function Name"] = FunctionName;
            EventLogManager.DefaultLogger.RecordError(DeviceID, "Move Error", Message, entries, null);
        }
    }

    /// <summary>
    /// An exception for a device that could not complete a command in time.
    /// This is typically thrown by the underlying implementation.
    /// It provides information about the device ID, the serial no, the function nme and error number.
    /// </summary>
    [Serializable()]
    public class CommandTimeoutException : DeviceException
    {
        #region Constructors

        public CommandTimeoutException(string deviceID, string funcName)
            : base(deviceID, funcName, "Command failed to complete in time")
        {

        }
        #endregion

        public override void LogException()
        {
            Dictionary<String, Object> entries = new Dictionary<String, Object>();
            entries["Function Name"] = FunctionName;
            // Timeouts on commands get their own category, separate from "Move Error".
            EventLogManager.DefaultLogger.RecordError(DeviceID, "Command Timeout Error", Message, entries, null);
        }
    }

    /// <summary>
    /// An exception for a device that is not able to comdoplete a function as no parameters are available.
    /// This is typically thrown by the underlying implementation.
    /// It provides information about the device ID, the serial no, the function nme and error number.
    /// </summary>
    [Serializable()]
    public class CommandTempUnavailableException : DeviceException
    {
        #region Constructors

        public CommandTempUnavailableException(string deviceID, string funcName)
            : base(deviceID, funcName, "No motor parameters available")
        {

        }
        #endregion

        public override void LogException()
        {
            Dictionary<String, Object> entries = new Dictionary<String, Object>();
            entries["Function Name"] = FunctionName;
            EventLogManager.DefaultLogger.RecordError(DeviceID, "Command Not Available", Message, entries, null);
        }
    }



    /// <summary>
    /// A device exception from the underlying bene code. An error occurred 
    /// when making a FT (native) call to the device. This is Host Controller
    /// communication failure, with the communication up to the controller being
    /// successful.
    /// </summary>
    [Serializable()]
    public class DeviceFTException : DeviceException
    {
        #region Constructors

        /// <summary>
        /// The base constructor restores device ID, function name and serial number first. Then the
        /// two FT fields are read with the keys written in GetObjectData.
        /// </summary>
        protected DeviceFTException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // GetInt16 matches the short values added in GetObjectData.
            _ftError = info.GetInt16("FTError");
            _catagory = info.GetInt16("Catagory");
        }

        public DeviceFTException(string deviceID, string funcName, short ftError, short catagory)
            : base(deviceID, funcName, "Invalid parameter sent to device")
        {
            _ftError = ftError;
            _catagory = catagory;
        }

        public override void LogException()
        {
            Dictionary<String, Object> entries = new Dictionary<String, Object>();
            entries["Function Name"] = FunctionName;
            // The FT code is added alongside the function name so the log shows which native error
            // occurred.
            entries["FT Error"] = FTError;
            // Severity follows the category. ErrorCheckFT is recorded as an error and WarningFT as
            // a warning. Every other value is recorded only as a diagnostic, so unknown categories
            // are never logged as errors.
            switch (Catagory)
            {
                case (int)DeviceReturnCodeCatagory.ErrorCheckFT:
                    EventLogManager.DefaultLogger.RecordError(DeviceID, "Device FT Error", Message, entries, null);
                    break;

                case (int)DeviceReturnCodeCatagory.WarningFT:
                    EventLogManager.DefaultLogger.RecordWarning(DeviceID, "Device FT Error", Message, entries);
                    break;

                default:
                    EventLogManager.DefaultLogger.RecordDiagnostic(DeviceID, "Device FT Error", Message, entries);
                    break;
            }

        }

        #endregion

        #region Properties
        /// <summary>
        /// The FT error in the native layer Communications.dll
        /// </summary>
        public short FTError
        {
            get { return _ftError; }
        }

        /// <summary>
        /// The catagory of the native error (error, warning or info only).
        /// </summary>
        public short Catagory
        {
            get { return _catagory; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Get information in a format that can be used for serialization for .Net serialization.
        /// </summary>
        /// <param name="info">Information for serialization</param>
        /// <param name="context">The context to serialize within.</param>
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base data is written first so device ID, function name and serial number survive the
            // round trip together with the FT fields.
            base.GetObjectData(info, context);

            info.AddValue("FTError", _ftError);
            info.AddValue("Catagory", _catagory);
        }

        #endregion

        #region private memebers
        short _ftError;
        short _catagory;
        #endregion
    }

    /// <summary>
    /// A device parameter exception. Provides information about the parameter name and value.
    /// </summary>
    [Serializable()]
    public class DeviceParameterRangeException : DeviceException
    {
        #region constructors

        /// <summary>
        /// Both keys must match those added in GetObjectData. The value is always restored as a
        /// string, whatever type was passed in originally.
        /// </summary>
        protected DeviceParameterRangeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            _parameterName = info.GetString("ParameterName");
            _parameterValue = info.GetString("ParameterValue");
        }

        public DeviceParameterRangeException(string deviceID, string functionName, string parameterName, double parameterValue)
            : base(deviceID, functionName, "Invalid parameter sent to device")
        {
            _parameterName = parameterName;
            // Converted with the current culture. Under a comma-decimal culture, 1.5 is stored as
            // "1,5".
            _parameterValue = parameterValue.ToString();
        }

        public DeviceParameterRangeException(string deviceID, string functionName, string parameterName, int parameterValue)
            : base(deviceID, functionName, "Invalid parameter sent to device")
        {
            _parameterName = parameterName;
            // All three overloads converge on one string field, so the original numeric type is
            // not kept.
            _parameterValue = parameterValue.ToString();
        }

        public DeviceParameterRangeException(string deviceID, string functionName, string parameterName, string parameterValue)
            : base(deviceID, functionName, "Invalid parameter sent to device")
        {
            _parameterName = parameterName;
            _parameterValue = parameterValue;
        }

        #endregion

        /// <summary>
        /// The callrer responsibilities is to trap and log the exception
        /// If the exception is logged by the base it uses FunctionActor to specify
        /// the produce which really is not useful.
        /// </summary>
        public override void LogException()
        {
            // The parameter name and value are added so the log shows which value was rejected.
            Dictionary<String, Object> entries = new Dictionary<String, Object>();
            entries["Function Name"] = FunctionName;
            entries["Parameter Name"] = ParameterName;
            entries["Parameter Value"] = ParameterValue;
            EventLogManager.DefaultLogger.RecordError(DeviceID, "Device Parameter Error", Message, entries, null);
        }


        #region Properties
    
        /// <summary>
        /// The name of the parameter that caused the error
        /// </summary>
        public string ParameterName
        {
            get { return _parameterName; }
        }

        /// <summary>
        /// The value for the parameter that caused the error as a string
        /// </summary>
        public string ParameterValue
        {
            get { return _parameterValue; }
        }
        #endregion

        #region Methods

        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Written after the base fields, using the same keys read by the serialization
            // constructor.
            info.AddValue("ParameterName", _parameterName);
            info.AddValue("ParameterValue", _parameterValue);
        }

        public override Dictionary<String, Object> Details()
        {
            // Starts from the base entries: Serial No, Device ID and Function.
            Dictionary<String, Object> entries = base.Details();
            // The entry is keyed by the parameter name itself. A null name throws
            // ArgumentNullException. A name equal to one of the three base keys throws
            // ArgumentException.
            entries.Add(ParameterName, ParameterValue);
            return entries;
        }
        #endregion


        #region private members
        string _parameterName;
        string _parameterValue;
        #endregion
    }

    /// <summary>
    /// A exception where the device settings have not been initialized.
    /// </summary>
    [Serializable()]
    public class DeviceSettingsException : DeviceException
    {
        #region Constructors

        /// <summary>
        /// There is no LogException override, so these are logged under the base category "Command
        /// Error".
        /// </summary>
        public DeviceSettingsException(string deviceID, string funcName, string message)
            : base(deviceID, funcName, message)
        {
        }
        public DeviceSettingsException(string deviceID, string funcName)
            : base(deviceID, funcName, "Device settings not initialized")
        {
        }
        #endregion
    }
    /// <summary>
    /// An exception for a device that has no stage identified.
    /// This is typically thrown by the underlying implementation.
    /// It provides information about the device ID, the serial no, the function nme and error number.
    /// </summary>
    [Serializable()]
    public class InvalidStageException : DeviceException
    {
        #region Constructors
        /// <summary>
        /// Logged with the base "Command Error" category. The caller may supply its own message.
        /// </summary>
        public InvalidStageException(string deviceID, string funcName, string message)
            : base(deviceID, funcName, message)
        {
        }
        public InvalidStageException(string deviceID, string funcName)
            : base(deviceID, funcName, "No stage identified for device")
        {
        }
        #endregion

        unsafe public static DeviceException GetDeviceException(CDeviceException* exception)
        {
            return null;
        }
    }
    /// <summary>
    /// An exception for a device that has not been Connected / Initialized.
    /// </summary>
    [Serializable()]
    public class DeviceNotReadyException : DeviceException
    {
        #region Constructors

        /// <summary>
        /// There is no LogException override, so the base "Command Error" category applies.
        /// </summary>
        public DeviceNotReadyException(string deviceID, string funcName, string message)
            : base(deviceID, funcName, message)
        {
        }
        public DeviceNotReadyException(string deviceID, string funcName)
            : base(deviceID, funcName, "Device is not connected")
        {
        }
        #endregion
    }

}
