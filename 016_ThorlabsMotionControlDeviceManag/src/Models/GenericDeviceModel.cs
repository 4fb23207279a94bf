/*
 * Abstract base model that wraps a device object and its controller. It exposes polling,
 * connection, enable/disable, identify and device-info operations, plus joystick HID actions. Each
 * operation first runs a guard that throws DeviceNotReadyException if the object it needs is null
 * or disconnected. It then calls the device inside a catch of DeviceException that hands the
 * exception to the overridable reporter and returns a fallback such as false, null or
 * Disconnected. Guards take the operation's name from a stack-frame lookup for their messages.
 * Derived classes supply BaseDevice, Controller and the device-info fetch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Joystick.Model.ActionManager;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.DeviceManagerUI.Models
{
    public abstract class GenericDeviceModel
    {
        /// <summary>
        /// Frame 0 is this method, so frame 1 is its caller, the operation whose name the guards
        /// report. NoInlining keeps this method as a separate frame so that index stays correct.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetCurrentMethod()
        {
            var st = new StackTrace();
            var sf = st.GetFrame(1);

            return sf.GetMethod().Name;
        }

        /// <summary>
        /// The constructor skips depth frames before frame 0 and then frame 1 is read. Depth 0
        /// therefore gives this method's caller, and depth 1 gives the caller's caller. The true
        /// argument captures file information.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetCallingMethod(int depth)
        {
            var st = new StackTrace(depth, true);
            var sf = st.GetFrame(1);

            return sf.GetMethod().Name;
        }

        /// <summary>
        /// Logs by default; derived models can override it. Every guarded operation below sends its
        /// caught DeviceException here instead of letting it propagate.
        /// </summary>
        protected virtual void ReportDeviceExceptions(DeviceException exception)
        {
            exception.LogException();
        }

        /// <summary>
        /// Channel shares ChannelInfo's value, and Rack and RackAndChannel share ControllerInfo's.
        /// GetDeviceInfo sends every value except ChannelInfo, SingleDeviceInfo included, to the
        /// controller branch.
        /// </summary>
        public enum DeviceInfoType
        {
            ChannelInfo,
            ControllerInfo,
            SingleDeviceInfo,
            Channel = ChannelInfo,
            Rack = ControllerInfo,
            RackAndChannel = ControllerInfo
        }

        /// <summary>
        /// Each of these returns a fixed fallback (unknown type, 0, Disconnected, or an empty
        /// string) when Controller is null, instead of throwing.
        /// </summary>
        public DeviceManagerCLI.ThorlabsConnectionManager.DeviceTypes DeviceType => Controller?.DeviceType ?? DeviceManagerCLI.ThorlabsConnectionManager.DeviceTypes.UknownTypeDevice;
        public int DeviceTypeNo => Controller?.DeviceTypeNo ?? 0;
        public DeviceManagerCLI.ThorlabsConnectionManager.ConnectionStates USBConnected => Controller?.USBConnected ?? DeviceManagerCLI.ThorlabsConnectionManager.ConnectionStates.Disconnected;

        public string DeviceID => Controller == null ? "" : Controller.DeviceID;

        //We use this extra check to avoid a crash in the back door UI
        public bool IsDeviceBusy => BaseDevice != null && BaseDevice.IsDeviceBusy;
        /// <summary>
        /// False when BaseDevice is null, matching the null check on IsDeviceBusy.
        /// </summary>
        public bool IsConnected => BaseDevice != null && BaseDevice.IsConnected;

        /// <summary>
        /// Compares the USB DeviceID, parsed as uint, with the serial number held in the device
        /// info. On a mismatch it first asks the info to correct itself, and records a warning with
        /// both numbers only if FixSerialNumber returns false. A null deviceInfo is ignored.
        /// DeviceID must parse as a uint whenever deviceInfo is non-null.
        /// </summary>
        protected void VerifyDeviceInfoSerialNo(DeviceInfo deviceInfo)
        {
            if (deviceInfo != null && uint.Parse(DeviceID) != deviceInfo.SerialNumber)
            {
                if (deviceInfo.FixSerialNumber(uint.Parse(DeviceID)))
                    return;

                var properties = new Dictionary<string, object>
                {
                    {"USB Serial No.", DeviceID},
                    {"EEprom serial No.", deviceInfo.SerialNumber},
                };
                EventLogManager.DefaultLogger.RecordWarning(DeviceID, "EEprom serial number mismatch", $"The device serial number and the USB port serial number are different", properties);
            }
        }

        /// <summary>
        /// VerifyDeviceConnected runs first, so BaseDevice is never called while null or
        /// disconnected.
        /// </summary>
        public void StartPolling(int ms)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                BaseDevice.StartPolling(ms);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public void StopPolling()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                BaseDevice.StopPolling();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// The ChannelInfo branch reads from BaseDevice and needs only that object to exist, not a
        /// connection. It returns null after a caught DeviceException.
        /// </summary>
        public DeviceInfo GetDeviceInfo(DeviceInfoType deviceInfoType)
        {
            try
            {
                switch (deviceInfoType)
                {
                    case DeviceInfoType.ChannelInfo:
                        VerifyDevice(GetCurrentMethod());
                        return BaseDevice.GetDeviceInfo();
                    default:
                        VerifyController(GetCurrentMethod());
                        return Controller.GetDeviceInfo();
                }
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
            return null;
        }

        public void Disconnect(bool shutDown)
        {
            try
            {
                VerifyController(GetCurrentMethod());
                Controller.Disconnect(shutDown);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public void ResetConnection(String deviceID)
        {
            try
            {
                VerifyController(GetCurrentMethod());
                Controller.ResetConnection(deviceID);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// Falls back to Disconnected after a caught DeviceException.
        /// </summary>
        public DeviceManagerCLI.ThorlabsConnectionManager.ConnectionStates GetConnectionState()
        {
            try
            {
                VerifyController(GetCurrentMethod());
                return Controller.GetConnectionState();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
            return DeviceManagerCLI.ThorlabsConnectionManager.ConnectionStates.Disconnected;
        }

        /// <summary>
        /// Returns true only when the command completed without a DeviceException, and false after
        /// reporting one.
        /// </summary>
        public bool IdentifyDevice()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                BaseDevice.IdentifyDevice();
                return true;
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
            return false;
        }

        /// <summary>
        /// After enabling, it requests a status update from the device before reporting success.
        /// DisableDevice follows the same order.
        /// </summary>
        public bool EnableDevice()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                BaseDevice.EnableDevice();
                BaseDevice.RequestStatus();
                return true;
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
            return false;
        }

        public bool DisableDevice()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                BaseDevice.DisableDevice();
                BaseDevice.RequestStatus();
                return true;
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
            return false;
        }

        /// <summary>
        /// Both the success path and the failure path set the controller's USB connection state to
        /// Connected. The return value only distinguishes whether a DeviceException was caught.
        /// </summary>
        public bool WaitForSettingsInitialized(int timeout)
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                BaseDevice.WaitForSettingsInitialized(timeout);
                Controller?.SetUSBConnectionState(ThorlabsConnectionManager.ConnectionStates.Connected, 0);
                return true;
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                Controller?.SetUSBConnectionState(ThorlabsConnectionManager.ConnectionStates.Connected, 0);
                return false;
            }
        }

        /// <summary>
        /// Registers Enable, Disable and Identify as HID fire actions under deviceID. Each action
        /// is bound to the matching method here, so its bool result reflects success. Derived
        /// models can override it to add more actions. RemoveHidInputs removes by this model's own
        /// DeviceID, not by the deviceID given here.
        /// </summary>
        public virtual void PopulateHidInputs(string deviceID)
        {
            var actMan = HidActionManager.Instance();
            actMan.AddAction(new FireAction(deviceID, "Enable", new Func<bool>(EnableDevice)), null);
            actMan.AddAction(new FireAction(deviceID, "Disable", new Func<bool>(DisableDevice)), null);
            actMan.AddAction(new FireAction(deviceID, "Identify", new Func<bool>(IdentifyDevice)), null);
        }

        public void RemoveHidInputs()
        {
            HidActionManager.Instance().RemoveByDevice(DeviceID);
        }

        /// <summary>
        /// Throws DeviceNotReadyException naming the calling method. This guard passes a fixed "0"
        /// as the device ID, while the other two pass DeviceID.
        /// </summary>
        protected void VerifyDevice(string methodName)
        {
            if (BaseDevice == null)
                throw new DeviceNotReadyException("0", methodName, "Device not available");
        }

        /// <summary>
        /// Checks that BaseDevice exists before reading IsConnected, so a null device throws the
        /// "not available" error rather than dereferencing null.
        /// </summary>
        protected void VerifyDeviceConnected(string methodName)
        {
            VerifyDevice(methodName);
            if (!BaseDevice.IsConnected)
                throw new DeviceNotReadyException(DeviceID, methodName, "Device not connected");
        }

        protected void VerifyController(string methodName)
        {
            if (Controller == null)
                throw new DeviceNotReadyException(DeviceID, methodName, "Controller not available");
        }

        public abstract void FetchDeviceInfo();

        /// <summary>
        /// Supplied by derived classes; either object may be null, which the guards and fallback
        /// properties above handle.
        /// </summary>
        public abstract IGenericDeviceCLI BaseDevice { get; }

        public abstract IGenericCoreDeviceCLI Controller { get; }
    }
}
