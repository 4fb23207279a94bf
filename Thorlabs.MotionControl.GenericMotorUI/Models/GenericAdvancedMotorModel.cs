/*
 * Wraps a motor axis device for the UI and gives each device call a common guard and error path.
 * Most device calls first run a check: VerifyDevice for settings and reads, VerifyDeviceConnected
 * for motion. Each then calls the device and, on a DeviceException, reports it and returns null,
 * zero or nothing. StoreOriginalVelocity and ResetOriginalVelocity share one saved velocity, so a
 * caller can change speeds and restore them later. PopulateHidInputs registers joystick actions
 * that call these same guarded methods, including an analog axis scaled to the device's maximum
 * velocity.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.Joystick.Model.ActionManager;

namespace Thorlabs.MotionControl.GenericMotorUI.Models
{
    /// <summary>
    /// Model of one motor axis. Device errors are reported and swallowed, the call then returns a
    /// neutral value.
    /// </summary>
    public abstract class GenericAdvancedMotorModel : GenericDeviceModel
    {
        /// <summary>
        /// Set by StoreOriginalVelocity. It stays null until then, or after a failed read, and in
        /// that case ResetOriginalVelocity does nothing.
        /// </summary>
        private VelocityParameters _originalVelocity;

        /// <summary>
        /// Supplied by the subclass. It may be null, which the properties below turn into false or
        /// null.
        /// </summary>
        public abstract IGenericAdvancedMotor Device { get; }

        /// <summary>
        /// Returns the same object, so base-class checks and reports work on this device.
        /// </summary>
        public override IGenericDeviceCLI BaseDevice => Device;

        public bool IsActuatorDefined => Device != null && Device.IsActuatorDefined;

        public bool IsEnabled => Device != null && Device.IsEnabled;

        public MotorDeviceSettings MotorDeviceSettings => Device?.MotorDeviceSettings;

        public DeviceUnitConverter UnitConverter => Device?.UnitConverter;

        public StatusBase Status => Device?.Status;

        /// <summary>
        /// Returns null unless a subclass overrides it.
        /// </summary>
        public virtual object GetFeature(string featureName)
        {
            return null;
        }

        /// <summary>
        /// Only DeviceException is caught: it is reported and null is returned, while any other
        /// exception reaches the caller.
        /// </summary>
        public MotorConfiguration LoadMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                return Device.LoadMotorConfiguration(serialNo, startupSettingsMode);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
            return null;
        }

        public void SetSettings(DeviceSettings settings, bool persist)
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                Device.SetSettings(settings, persist);
                // The converter is refreshed from the same settings only after SetSettings
                // succeeds. If SetSettings throws, the converter keeps its previous state.
                Device.UpdateDeviceUnitConverter(settings);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// Motion calls check the connection rather than just the device. A DeviceException from
        /// the check or the call is reported, and the method returns without moving. The callback
        /// may be null, as the joystick actions pass.
        /// </summary>
        public void Home(Action<ulong> callback)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.Home(callback);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// The timeout goes to the device unchanged; the overload below passes a callback instead.
        /// </summary>
        public void MoveTo(decimal position, int timeout)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.MoveTo(position, timeout);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public void MoveTo(decimal position, Action<ulong> callback)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.MoveTo(position, callback);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public void MoveJog(MotorDirection direction, Action<ulong> callback)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.MoveJog(direction, callback);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public void MoveContinuous(MotorDirection direction)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.MoveContinuous(direction);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// Stop passes its timeout to the device. StopImmediate takes none, and it is what the
        /// joystick Stop action and a zero velocity use.
        /// </summary>
        public void Stop(int timeout)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.Stop(timeout);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        public void StopImmediate()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.StopImmediate();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// Returns 0 after a reported DeviceException, so a failed read looks the same to callers
        /// as a real position of 0.
        /// </summary>
        public decimal CurrentPosition()
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                return Device.DevicePosition;
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
            return 0;
        }

        public AdvancedMotorLimits MotorLimits()
        {
            // Unlike the other reads, this skips the device check and catches nothing. It is null
            // only when there is no device.
            return Device?.AdvancedMotorLimits;
        }

        /// <summary>
        /// Returns null after a reported DeviceException.
        /// </summary>
        public VelocityParameters GetVelocityParams()
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                return Device.GetVelocityParams();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
            return null;
        }

        public void SetVelocityParams(VelocityParameters velocityParameters)
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                Device.SetVelocityParams(velocityParameters);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// The jog parameters follow the same pattern as velocity: checked, read or written, and
        /// null or no change on a reported failure.
        /// </summary>
        public JogParameters GetJogParams()
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                return Device.GetJogParams();
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
            return null;
        }

        public void SetJogParams(JogParameters jogParameters)
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                Device.SetJogParams(jogParameters);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// Keeps the velocity in force before a tuning run; ResetOriginalVelocity puts it back.
        /// </summary>
        public void StoreOriginalVelocity()
        {
            // A failed read stores null and replaces any earlier saved value, so a later reset
            // then does nothing.
            _originalVelocity = GetVelocityParams();
        }

        public void ResetOriginalVelocity()
        {
            // Goes through the guarded SetVelocityParams, so a failure is reported, not thrown.
            // The saved value is kept, so the reset can be called again.
            if (_originalVelocity != null)
            {
                SetVelocityParams(_originalVelocity);
            }
        }

        /// <summary>
        /// The upper bound of the joystick velocity axis, in device units. It reads Device
        /// directly, so it needs a device. MoveAtVelocity calls it only after the connection check.
        /// </summary>
        protected virtual int MaxJoystickVelocity()
        {
            return Device.AdvancedMotorLimits.VelocityMaximum_DeviceUnit;
        }

        /// <summary>
        /// Adds home, stop, jog and an analog velocity axis to the base joystick actions.
        /// </summary>
        public override void PopulateHidInputs(string deviceID)
        {
            // The base actions are added first, then this axis's actions under the same device ID.
            base.PopulateHidInputs(deviceID);
            var actMan = HidActionManager.Instance();
            // Each fire action passes a null callback and returns true whatever the outcome,
            // because the guarded methods report their own errors.
            actMan.AddAction(new FireAction(deviceID, "Home", () => { Home(null); return true; }), null);
            actMan.AddAction(new FireAction(deviceID, "Stop", () => { StopImmediate(); return true; }), null);
            actMan.AddAction(new FireAction(deviceID, "Jog Forward", () => { MoveJog(MotorDirection.Forward, null); return true; }), null);
            actMan.AddAction(new FireAction(deviceID, "Jog Reverse", () => { MoveJog(MotorDirection.Backward, null); return true; }), null);
            // The analog axis hands each repeated short value to MoveAtVelocity.
            actMan.AddAction(new RepeatValueAction(deviceID, "Velocity", MoveAtVelocity), null);
        }

        /// <summary>
        /// Returns false only when a DeviceException was reported.
        /// </summary>
        private bool MoveAtVelocity(short value)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                // A value of zero stops at once instead of moving at zero speed, so a centred
                // stick halts the motor.
                if (value == 0)
                {
                    Device.StopImmediate();
                    return true;
                }
                // Speed scales with the stick's magnitude over 32767. The product is computed in
                // long so it cannot overflow int: a maximum of 100000 and a value of 16384 give
                // 100000 * 16384 / 32767 = 50001.
                int velocity = (int)((long)MaxJoystickVelocity() * Math.Abs((int)value) / short.MaxValue);
                // The sign of the value picks the direction, and the velocity passed is never
                // negative.
                Device.MoveContinuousAtVelocity(value > 0 ? MotorDirection.Forward : MotorDirection.Backward, velocity);
                return true;
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
            return false;
        }
    }
}
