/*
 * Device exception for calls made while a device is not enabled; the two-argument constructor
 * supplies a default message.
 */
using System;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    [Serializable]
    public class DeviceNotEnabledException : DeviceException
    {
        #region Constructors
        public DeviceNotEnabledException(string deviceID, string funcName, string message) : base(deviceID, funcName, message){}
        public DeviceNotEnabledException(string deviceID, string funcName): base(deviceID, funcName, "Device is not enabled"){}
        #endregion
    }
}
