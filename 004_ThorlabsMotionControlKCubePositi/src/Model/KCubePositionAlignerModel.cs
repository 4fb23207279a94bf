/*
 * Wraps one KPA device for the UI. Most members first check the device (VerifyDeviceConnected or
 * VerifyDevice) and then forward the call. If a DeviceException occurs, they report it and return
 * a fallback: new parameters, default(XYPosition), null or false. PopulateHidInputs maps joystick
 * inputs onto the device: fire buttons switch the operating mode, the two value axes store an X/Y
 * jog step, and a held button selects fine jogging. Storing a non-zero step starts a repeating
 * timer that moves the demanded position by that step on each tick. Setting both steps back to
 * zero stops the timer. The step pair is shared between the HID callbacks and the timer callback
 * under _lockObject.
 */
using System;
using System.Threading;
using Thorlabs.MotionControl.Tools.Logging;

using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Joystick.Model.ActionManager;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.Model
{
    /// <summary>
    ///     This implements a Generic Device Model for the KPA device.
    ///     It also adds methods for accessing and controlling the device.
    /// </summary>
    public class KCubePositionAlignerModel : GenericDeviceModel
    {
        /// <summary>
        /// The same instance is returned by PositionAligner, Device, BaseDevice and Controller.
        /// </summary>
        private readonly KCubePositionAligner _positionAligner;
        
        /// <summary>
        /// Non-null exactly while jogging, which is what IsJogging tests. StartJogging creates it;
        /// StopJogging disposes it and sets it back to null.
        /// </summary>
        private Timer _repeatTimer;
        /// <summary>
        /// V1 is the X step and V2 the Y step, added to the demanded position on each timer tick.
        /// JogXByValue and JogYByValue write it, and the timer callback reads it, all under
        /// _lockObject.
        /// </summary>
        private readonly Pair<double, double> _storedJogStep = new Pair<double, double>(0, 0);
        private readonly object _lockObject = new object();

        /// <summary>
        /// Set while the fine jog input is held; while true, each tick moves one tenth of the
        /// stored step.
        /// </summary>
        private bool _fineJog = false;
        /// <summary>
        /// Lets a timer tick return at once if the previous tick has not yet finished its device
        /// calls.
        /// </summary>
        private bool _busy;

        /// <summary>
        ///     Construct the Generic Device Model for the KPA device
        /// </summary>
        /// <param name="positionAligner">The KPA Device instance</param>
        public KCubePositionAlignerModel(KCubePositionAligner positionAligner)
        {
            _positionAligner = positionAligner;
        }

        public void SetPosition(XYPosition position)
        {
            try
            {
                // A DeviceException from the check or the device call is reported here rather than
                // passed to the caller.
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetPosition(position);
            }
            catch (DeviceException deviceException)
            {
                ReportDeviceExceptions(deviceException);
            }
        }

        public void SetClosedLoopPosition(XYPosition position)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetClosedLoopPosition(position);
            }
            catch (DeviceException deviceException)
            {
                ReportDeviceExceptions(deviceException);
            }
        }

        public PositionAlignerNotchFilterParameters GetNotchFilterparams()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return Device.GetNotchFilterparams();
            }
            catch (DeviceException deviceException)
            {
                ReportDeviceExceptions(deviceException);
                // On failure the caller still receives a non-null, freshly constructed parameters
                // object.
                return new PositionAlignerNotchFilterParameters();
            }
        }

        public void SetNotchFilterparams(PositionAlignerNotchFilterParameters parameters)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetNotchFilterparams(parameters);
            }
            catch (DeviceException deviceException)
            {
                ReportDeviceExceptions(deviceException);
            }
        }

        public PositionAlignerLoopParameters GetLoopPIDparams()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return Device.GetLoopPIDparams();
            }
            catch (DeviceException deviceException)
            {
                ReportDeviceExceptions(deviceException);
                return new PositionAlignerLoopParameters();
            }
        }

        public PositionAlignerPosDemandParameters GetPosDemandParams()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return Device.GetPosDemandParams();
            }
            catch (DeviceException deviceException)
            {
                ReportDeviceExceptions(deviceException);
                return new PositionAlignerPosDemandParameters();
            }
        }

        public XYPosition GetDemandedPosition()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return Device.GetDemandedPosition();
            }
            catch (DeviceException deviceException)
            {
                ReportDeviceExceptions(deviceException);
                // On failure the caller receives default(XYPosition) instead of an exception.
                return default(XYPosition);
            }
        }

        public KCubePositionAligner PositionAligner
        {
            get
            {
                return _positionAligner;
            }
        }

        #region IGenericDevice interface

        public void SetSettings(DeviceSettings deviceSettings, bool persist)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetSettings(deviceSettings, persist);

                // Actors are updated from the same settings object only after SetSettings has
                // returned without throwing.
                Device.UpdateActors(deviceSettings);
            }
            catch (DeviceException deviceException)
            {
                ReportDeviceExceptions(deviceException);
            }
        }

        public PositionAlignerConfiguration GetPositionAlignerConfiguration(string deviceID, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            try
            {
                // Uses VerifyDevice rather than VerifyDeviceConnected, as do the three getters
                // below.
                VerifyDevice(GetCurrentMethod());
                return Device.GetPositionAlignerConfiguration(deviceID, startupSettingsMode);
            }
            catch (DeviceException deviceException)
            {
                ReportDeviceExceptions(deviceException);
                return null;
            }
        }

        public ThorlabsPositionAlignerSettings PositionAlignerDeviceSettings
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return Device.PositionAlignerDeviceSettings;
                }
                catch (DeviceException deviceException)
                {
                    ReportDeviceExceptions(deviceException);
                    return null;
                }
            }
        }

        public PositionAlignerStatus Status
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return Device.Status;
                }
                catch (DeviceException deviceException)
                {
                    ReportDeviceExceptions(deviceException);
                    return null;
                }
            }
        }

        public bool IsSettingsKnown
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return Device.IsSettingsKnown;
                }
                catch (DeviceException deviceException)
                {
                    ReportDeviceExceptions(deviceException);
                    return false;
                }
            }
        }

        public override IGenericDeviceCLI BaseDevice
        {
            get
            {
                return Device;
            }
        }

        public IPositionAligner Device
        {
            get
            {
                return _positionAligner;
            }
        }

        public override IGenericCoreDeviceCLI Controller
        {
            get { return _positionAligner; }
        }

        public override void FetchDeviceInfo()
        {
            // Because of the "as" cast, a result that is not a SingleDeviceInfo becomes null, and
            // that null is still passed to VerifyDeviceInfoSerialNo.
            DeviceInfo = GetDeviceInfo(DeviceInfoType.SingleDeviceInfo) as SingleDeviceInfo;
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }
        public SingleDeviceInfo DeviceInfo { get; private set; }

        #endregion

        #region Device Control related functions

        /// <summary>
        /// Sends the requested mode together with the device's current auto open/close loop
        /// setting. Returns true even when the call failed and was reported.
        /// </summary>
        private bool SetModeEx(PositionAlignerStatus.OperatingModes operatingMode)
        {
            try
            {
                var autoOnOff = Device.PositionAlignerDeviceSettings.AutoOpenCloseLoop.AutoOpenCloseLoop;
                Device.SetOperatingMode(operatingMode, autoOnOff);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }

            return true;
        }
        #endregion

        #region Device jogging Control related functions

        private bool IsJogging()
        {
            return _repeatTimer != null;
        }

        /// <summary>
        /// Returns true whether or not a timer was running, so calling it twice is harmless.
        /// </summary>
        private bool StopJogging()
        {
            if (!IsJogging())
            {
                return true;
            }

            _repeatTimer.Dispose();
            _repeatTimer = null;

            return true;
        }

        /// <summary>
        /// Returns false only when a timer already exists. If the connection check fails, it
        /// reports the error, creates no timer and still returns true. The timer first fires after
        /// 500 ms and then every 200 ms; its state argument is unused.
        /// </summary>
        private bool StartJogging(TimerCallback timerCallback)
        {
            if (IsJogging())
            {
                return false;
            }

            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                _repeatTimer = new Timer(timerCallback, 0, 500, 200);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }

            return true;
        }

        /// <summary>
        /// Runs on each timer tick. It takes the stored step, divided by 10 in fine mode, and adds
        /// it to the current demanded position. Each axis is clamped to the range MinPosition to
        /// MaxPosition, and the result is sent through SetPosition. Example: demanded X of 5, a
        /// stored X step of 0.3 and fine mode on give x = 0.03 and a new X of 5.03, unless that
        /// exceeds MaxPosition.
        /// </summary>
        private void StoredRepeatJoggingCallback(object state)
        {
            if (_busy)
            {
                return;
            }

            _busy = true;
            
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                double x, y;
                // Both components are copied inside one lock so that a concurrent JogXByValue or
                // JogYByValue cannot change the step between reading V1 and V2.
                lock (_lockObject)
                {
                    x = _fineJog ? _storedJogStep.V1 / 10 : _storedJogStep.V1;
                    y = _fineJog ? _storedJogStep.V2 / 10 : _storedJogStep.V2;
                }
                // The step is added to the demanded position, not to a measured position.
                var currentPosition = Device.GetDemandedPosition();
                currentPosition.X = Math.Min(Math.Max(currentPosition.X + x, PositionAlignerConverter.MinPosition), PositionAlignerConverter.MaxPosition);
                currentPosition.Y = Math.Min(Math.Max(currentPosition.Y + y, PositionAlignerConverter.MinPosition), PositionAlignerConverter.MaxPosition);
                SetPosition(currentPosition);
            }
            catch (DeviceException deviceException)
            {
                ReportDeviceExceptions(deviceException);
            }
            finally
            {
                // Runs even when an exception occurs, so later ticks are not skipped forever.
                _busy = false;
            }
        }

        /// <summary>
        /// Treats both steps as zero when each magnitude is below 0.0001. It starts the timer when
        /// a step becomes non-zero and stops it when both are zero. In any other case it does
        /// nothing, and a running timer picks up the new step on its next tick.
        /// </summary>
        private bool UpdateJoggingTimer()
        {
            bool isZero;
            lock (_lockObject)
            {
                // Example: V1 = 0.00005 and V2 = 0 count as zero and stop jogging, but V1 = 0.01
                // keeps it running.
                isZero = (Math.Abs(_storedJogStep.V1) < 0.0001) && (Math.Abs(_storedJogStep.V2) < 0.0001);
            }

            if (isZero && IsJogging())
            {
                return StopJogging();
            }

            if (!isZero && !IsJogging())
            {
                return StartJogging(StoredRepeatJoggingCallback);
            }

            return true;
        }

        private bool JogXByValue(decimal value)
        {
            lock (_lockObject)
            {
                // The axis value is scaled by 1/100: an input of 25 gives a step of 0.25 per tick,
                // or 0.025 in fine mode.
                _storedJogStep.V1 = 1 * (double)value / 100;
            }

            return UpdateJoggingTimer();
        }

        private bool JogYByValue(decimal value)
        {
            lock (_lockObject)
            {
                // Same scaling as X: an input of -40 gives a Y step of -0.4 per tick.
                _storedJogStep.V2 = 1 * (double)value / 100;
            }

            return UpdateJoggingTimer();
        }

        /// <summary>
        /// Only changes the divisor applied on later ticks; it never starts or stops the timer.
        /// </summary>
        private bool SetFineJog(bool fineJog)
        {
            _fineJog = fineJog;
            return true;
        }

        #endregion

        #region HID Action related functions

        /// <summary>
        /// Registers this device's actions with the shared HidActionManager instance after the base
        /// registrations. Fire 1 to 3 select monitor, open loop and closed loop. Delta X and Delta
        /// Y feed the jog steps. For Hold Button 3, the first delegate turns fine jog on and the
        /// second turns it off.
        /// </summary>
        public override void PopulateHidInputs(string deviceID)
        {
            base.PopulateHidInputs(deviceID);

            var instance = HidActionManager.Instance();
            instance.AddAction(new FireAction(deviceID, "Set Monitor", () => SetModeEx(PositionAlignerStatus.OperatingModes.MonitorOpenLoop)), "Fire 1");
            instance.AddAction(new FireAction(deviceID, "Set Open Loop", () => SetModeEx(PositionAlignerStatus.OperatingModes.OpenLoop)),"Fire 2");
            instance.AddAction(new FireAction(deviceID, "Set Close Loop", () => SetModeEx(PositionAlignerStatus.OperatingModes.ClosedLoop)), "Fire 3");
            instance.AddAction(new ValueAction<decimal>(deviceID, "Jog X Value", JogXByValue), "Delta X");
            instance.AddAction(new ValueAction<decimal>(deviceID, "Jog Y Value", JogYByValue), "Delta Y");
            instance.AddAction(new PressAction(deviceID, "Fine Jog", () => SetFineJog(true), () => SetFineJog(false)), "Hold Button 3");
        }

        #endregion

    }
}
