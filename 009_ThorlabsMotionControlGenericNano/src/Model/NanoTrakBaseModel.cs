/*
 * Wraps a NanoTrak device for the UI and for joystick input. Each public operation runs a device
 * check, forwards the call to Device, and on a DeviceException reports it and returns a neutral
 * value instead of throwing. PopulateHidInputs registers input actions that resize the circle, jog
 * it, or switch fine jogging. Jog steps are stored under _lockObject, and UpdateJoggingTimer
 * starts or stops a repeating thread-pool timer as the steps become non-zero or zero. Each timer
 * tick reads Status, offsets the circle position, stores it as the circle home and homes the
 * circle.
 */
using System;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.Joystick.Model.ActionManager;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericNanoTrakUI.Model
{
    /// <summary>
    /// Class NanoTrakBaseModel
    /// Implements the <see cref="Thorlabs.MotionControl.DeviceManagerUI.Models.GenericDeviceModel" />
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <seealso cref="Thorlabs.MotionControl.DeviceManagerUI.Models.GenericDeviceModel" />
    public abstract class NanoTrakBaseModel<T> : GenericDeviceModel
        where T : NanoTrakStatusBase
    {
        /// <summary>
        /// Sets the TIA range mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="oddOrEven">The odd or even.</param>
        public void SetTIARangeMode(TIARangeModes mode, TIAOddOrEven oddOrEven)
        {
            try
            {
                // Both the connection check and the device call sit inside the try, so a
                // DeviceException from either is reported rather than propagated.
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetTIARangeMode(mode, oddOrEven);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }
        /// <summary>
        /// Sets the TIA range mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public void SetTIARangeMode(TIARangeModes mode)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                // This overload passes no odd/even selection to the device.
                Device.SetTIARangeMode(mode);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }
        /// <summary>
        /// Sets the mode.
        /// </summary>
        /// <param name="operatingMode">The operating mode.</param>
        public void SetMode(NanoTrakStatusBase.OperatingModes operatingMode)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetMode(operatingMode);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        /// <summary>
        /// Gets the base device.
        /// </summary>
        /// <value>The base device.</value>
        public override IGenericDeviceCLI BaseDevice
        {
            // The base class sees the same object that the subclass supplies through Device.
            get { return Device; }
        }

        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <value>The device.</value>
        public abstract IGenericNanoTrakBase<T> Device { get; }

        /// <summary>
        /// Homes the circle.
        /// </summary>
        public void HomeCircle()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.HomeCircle();
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        /// <summary>
        /// Gets the circle position.
        /// </summary>
        /// <returns>HVPosition.</returns>
        public HVPosition GetCirclePosition()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return Device.GetCirclePosition();
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
                // On failure a default-constructed HVPosition is returned, so callers always
                // receive a value.
                return new HVPosition();
            }
        }

        /// <summary>
        /// Sets the circle home position.
        /// </summary>
        /// <param name="position">The position.</param>
        public void SetCircleHomePosition(HVPosition position)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetCircleHomePosition(position);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        /// <summary>
        /// Gets the circle parameters.
        /// </summary>
        /// <returns>CircleParameters.</returns>
        public CircleParameters GetCircleParams()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return Device.GetCircleParams();
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
                // A failed read yields a default CircleParameters, which CircleDiameter and
                // AdjustCircleSize would then modify and write back.
                return new CircleParameters();
            }
        }
        /// <summary>
        /// Sets the circle parameters.
        /// </summary>
        /// <param name="circleParameters">The circle parameters.</param>
        public void SetCircleParams(CircleParameters circleParameters)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetCircleParams(circleParameters);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }
        /// <summary>
        /// Sets the circle parameters.
        /// </summary>
        /// <param name="circleDiameter">The circle diameter.</param>
        public void SetCircleParams(double circleDiameter)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                // This is a read-modify-write, so every field except Diameter and Mode keeps the
                // device's current value. Mode is forced to Displacement whatever it was before.
                var circleParameters = Device.GetCircleParams();
                circleParameters.Diameter = circleDiameter;
                circleParameters.Mode = CircleParameters.CircleDiameterModes.Displacement;
                Device.SetCircleParams(circleParameters);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }
        /// <summary>
        /// Sets the settings.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        /// <param name="persist">if set to <c>true</c> [persist].</param>
        public void SetSettings(DeviceSettings deviceSettings, bool persist)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetSettings(deviceSettings, persist);

                // Actors are updated from the same settings object only after SetSettings has
                // returned without an exception.
                Device.UpdateActors(deviceSettings);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }
        /// <summary>
        /// Gets the nano trak configuration.
        /// </summary>
        /// <param name="deviceID">The device identifier.</param>
        /// <param name="startupSettingsMode">The startup settings mode.</param>
        /// <returns>NanoTrakConfiguration.</returns>
        public NanoTrakConfiguration GetNanoTrakConfiguration(string deviceID,DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            try
            {
                // This uses VerifyDevice rather than VerifyDeviceConnected, as IsSettingsKnown and
                // Status also do.
                VerifyDevice(GetCurrentMethod());
                return Device.GetNanoTrakConfiguration(deviceID, startupSettingsMode);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
                // Callers must handle a null configuration.
                return null;
            }

        }
        /// <summary>
        /// Gets a value indicating whether this instance is settings known.
        /// </summary>
        /// <value><c>true</c> if this instance is settings known; otherwise, <c>false</c>.</value>
        public bool IsSettingsKnown
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return Device.IsSettingsKnown;
                }
                catch (DeviceException e)
                {
                    ReportDeviceExceptions(e);
                    return false;
                }
            }
        }

        /// <summary>
        /// Treats the input as a percentage of a 5.0 maximum, clamped to 0.1..5.0. For example, 50
        /// gives 2.5, 1 gives 0.05 which becomes 0.1, and 150 gives 7.5 which becomes 5.0.
        /// </summary>
        private bool CircleDiameter(decimal value)
        {
            CircleParameters circleParameters = GetCircleParams();
            circleParameters.Diameter = Math.Min(Math.Max(5 * (double)value / 100.0, 0.1), 5.0);
            SetCircleParams(circleParameters);
            return true;
        }

        /// <summary>
        /// A non-null timer is the only jogging state; IsJogging tests just this field.
        /// </summary>
        private Timer _repeatTimer;
        /// <summary>
        /// Set by the Fine Jog press action and read by each timer tick without taking the lock.
        /// </summary>
        private bool _fineJog;
        /// <summary>
        /// Set while a tick is running so that a tick that overlaps it returns at once.
        /// </summary>
        private bool _busy;
        private readonly Object _lockObject = new Object();

        /// <summary>
        /// V1 is the horizontal step and V2 the vertical step added per tick. Both are read and
        /// written under _lockObject.
        /// </summary>
        private Pair<double, double> _storedJogStep = new Pair<double, double>(0.0, 0.0);
        #region Jog
        private bool IsJogging()
        {
            return _repeatTimer != null;
        }

        private bool StopJogging()
        {
            if (!IsJogging()) return true;
            // Disposing the timer stops further ticks from being scheduled; a tick that is already
            // running can still finish.
            _repeatTimer.Dispose();
            _repeatTimer = null;
            return true;
        }

        private bool StartJogging(TimerCallback timerCallback)
        {
            // Returns false only when a timer already exists.
            if (IsJogging()) return false;
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                // Timer arguments: state 0, first tick after 500 ms, then every 200 ms on
                // thread-pool threads. If the check throws, no timer is created.
                _repeatTimer = new Timer(timerCallback, 0, 500, 200);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
            return true;
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        public T Status
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return Device.Status;
                }
                catch (DeviceException e)
                {
                    ReportDeviceExceptions(e);
                    // Returns the default for T, null for a reference type, when the device check
                    // fails; the jog callback skips the tick when it is null.
                    return default(T);
                }
            }
        }

        private void StoredRepeatJoggingCallback(object state)
        {
            // Ticks can overlap when a device round trip takes longer than the 200 ms period. The
            // flag makes any later tick skip rather than queue.
            if (_busy)
                return;

            _busy = true;
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());

                double hStep;
                double vStep;
                lock (_lockObject)
                {
                    // Fine jog uses a tenth of the stored step. For example, a stored 0.5 becomes
                    // 0.05 per tick.
                    hStep = _fineJog ? _storedJogStep.V1 / 10 : _storedJogStep.V1;
                    vStep = _fineJog ? _storedJogStep.V2 / 10 : _storedJogStep.V2;
                }

                // Status is re-read on every tick. A null status ends the tick early, and the
                // finally block still clears _busy.
                var status = Status;
                if (status == null)
                    return;
                var position = status.CirclePosition;
                // Keeps each axis within 0..10. For example, 9.8 + 0.5 = 10.3 becomes 10.
                position.HPosition = Math.Min(Math.Max(position.HPosition + hStep, 0), 10);
                position.VPosition = Math.Min(Math.Max(position.VPosition + vStep, 0), 10);

                // The new position is stored as the circle home before HomeCircle is called, so
                // homing moves the circle to it. Both calls report their own device exceptions.
                SetCircleHomePosition(position);
                HomeCircle();
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
            finally
            {
                // Runs on every exit path, including the early return, so jogging never stays
                // blocked.
                _busy = false;
            }
        }

        private bool UpdateJoggingTimer()
        {
            bool isZero;
            lock (_lockObject)
            {
                // The 0.0001 threshold treats tiny joystick readings as zero. Both axes must be
                // near zero for jogging to stop.
                isZero = Math.Abs(_storedJogStep.V1) < 0.0001
                  && Math.Abs(_storedJogStep.V2) < 0.0001;
            }

            // A timer is only created or disposed on a transition. Otherwise the running timer
            // uses the new step from its next tick.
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
                // Scales the input by 1/100. For example, 25 gives a step of 0.25 per tick.
                _storedJogStep.V1 = (double)(1.0m * value) / 100.0;
            }
            return UpdateJoggingTimer();
        }

        private bool JogYByValue(decimal value)
        {
            lock (_lockObject)
            {
                // Same scaling as the X axis, stored in V2.
                _storedJogStep.V2 = (double)(1.0m * value) / 100.0;
            }
            return UpdateJoggingTimer();
        }

        private bool SetFineJog(bool fineJog)
        {
            // Written without the lock; the tick reads it under the lock but does not take it
            // here.
            _fineJog = fineJog;
            return true;
        }

        #endregion Jog

        /// <summary>
        /// Adds the delta to the current diameter and clamps the result to 0.1..5.0. For example,
        /// 4.95 + 0.1 = 5.05 becomes 5.0.
        /// </summary>
        private bool AdjustCircleSize(double value)
        {
            CircleParameters circleParameters = GetCircleParams();
            circleParameters.Diameter = Math.Max(Math.Min(circleParameters.Diameter + value, 5.0), 0.1);
            SetCircleParams(circleParameters);
            return true;
        }

        /// <summary>
        /// Populates the hid inputs.
        /// </summary>
        /// <param name="deviceID">The device identifier.</param>
        public override void PopulateHidInputs(string deviceID)
        {
            // Base registrations run first, then the NanoTrak-specific actions are added.
            base.PopulateHidInputs(deviceID);
            var actionManager = HidActionManager.Instance();
            // The second argument names the input the action is bound to. Fire 3 and Fire 4 change
            // the diameter by ±0.1 per press.
            actionManager.AddAction(new FireAction(deviceID, "Increment Diameter", () => AdjustCircleSize(0.1)), "Fire 3");
            actionManager.AddAction(new FireAction(deviceID, "Decrement Diameter", () => AdjustCircleSize(-0.1)), "Fire 4");
            // Registered with null in place of an input name, unlike the other actions.
            actionManager.AddAction(new ValueAction<decimal>(deviceID, "Circle Diameter", CircleDiameter), null);
            // The Delta X and Delta Y values feed the stored jog steps and so start or stop the
            // jog timer.
            actionManager.AddAction(new ValueAction<decimal>(deviceID, "Jog X Value", JogXByValue), "Delta X");
            actionManager.AddAction(new ValueAction<decimal>(deviceID, "Jog Y Value", JogYByValue), "Delta Y");
            // Pressing the button enables fine jog and releasing it disables fine jog.
            actionManager.AddAction(new PressAction(deviceID, "Fine Jog", () => SetFineJog(true), () => SetFineJog(false)), "Hold Button 3");
        }
    }
}
