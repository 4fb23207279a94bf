/*
 * Wraps an IGenericPiezo device for a user interface and for joystick input. Most public members
 * follow one pattern: check the device, forward the call, and pass any DeviceException to
 * ReportDeviceExceptions, returning null, zero or false where a value was expected. Repeat jogging
 * runs on one shared Timer that UI calls, hold buttons and the value axis all start and
 * StopJogging ends, so only one jog session runs at a time. PopulateHidInputs binds private
 * wrappers to named joystick inputs, and disposal releases the timer.
 */
using System;
using System.Linq;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericPiezoCLI;
using Thorlabs.MotionControl.GenericPiezoCLI.ControlParameters;
using static Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using static Thorlabs.MotionControl.GenericPiezoCLI.Settings.ControlSettings;
using Thorlabs.MotionControl.Joystick.Model.ActionManager;

namespace Thorlabs.MotionControl.GenericPiezoUI.Models
{
    public abstract class GenericPiezoModel : GenericDeviceModel, IDisposable
    {
        #region Fields

        /// <summary>
        /// Step sent on each repeat tick; seeded when a session starts and raised by
        /// RepeatJoggingCallback as the hold goes on.
        /// </summary>
        private decimal _repeatJogStep = decimal.Zero;
        /// <summary>
        /// Ticks since the session started; reset on each start, it decides when the step is
        /// raised.
        /// </summary>
        private int _repeatJogCount = 0;
        /// <summary>
        /// Position reached in _repeatSteps; kept across raises so the index only moves forward
        /// within a session.
        /// </summary>
        private int _repeatJogIndex = 0;

        /// <summary>
        /// Non-null exactly while a jog session runs; IsJogging tests this, and StopJogging and
        /// Dispose release it.
        /// </summary>
        private Timer _repeatTimer = null;
        private PiezoJogDirection _repeatDirection;
        /// <summary>
        /// Ascending ladder of step sizes for held jogs; the decimal constructor's last argument is
        /// the scale, so (1, 0, 0, false, 2) is 0.01 and (10, 0, 0, false, 1) is 1.00.
        /// </summary>
        private readonly decimal[] _repeatSteps = new[]
        {
            new decimal(1, 0, 0, false, 2),//0.01
            new decimal(2, 0, 0, false, 2),//0.02
            new decimal(5, 0, 0, false, 2),//0.05
            new decimal(1, 0, 0, false, 1),//0.10
            new decimal(2, 0, 0, false, 1),//0.20
            new decimal(10, 0, 0, false, 1)//1.00
        };

        /// <summary>
        /// Step for value-axis jogging, written by JogByValue and read by
        /// StoredRepeatJoggingCallback under _lockObject; divided by 10 while fine jog is held.
        /// </summary>
        private decimal _storedJogStep = new decimal(1, 0, 0, false, 1);//0.10
        private readonly object _lockObject = new object();

        /// <summary>
        /// Set while the Fine Jog hold button is down.
        /// </summary>
        private bool _fineJog;

        #region IDisposable Support

        private bool disposed;

        #endregion

        /// <summary>
        /// Set while a timer callback runs, so a tick that arrives before the previous device jog
        /// returns is skipped rather than queued.
        /// </summary>
        private bool _busy = false;

        #endregion Fields

        /// <summary>
        /// Gets a reference to the underlying Piezo device.
        /// </summary>
        /// <value>The device.</value>
        public abstract IGenericPiezo Device { get; }

        #region IDisposable

        /// <summary>
        /// Releases the repeat timer on both the Dispose and finalizer paths; the disposed flag
        /// makes later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (_repeatTimer != null)
                    _repeatTimer.Dispose();

                disposed = true;

                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }
        }

        public void Dispose()
        {
            if (!disposed)
            {
                // Do not change this code. Put cleanup code in Dispose(disposing) above.
                Dispose(true);
            }
        }
        #endregion

        #region Destructor

        // This finalizer will run only if the Dispose method
        // does not get called.
        // It gives your base class the opportunity to finalize.
        // Do not provide finalize methods in types derived from this class.
        ~GenericPiezoModel()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }

        #endregion Destructor

        /// <summary>
        /// Gets the base device.
        /// </summary>
        /// <value>The base device.</value>
        public override IGenericDeviceCLI BaseDevice
        {
            // Exposes Device through the base class's IGenericDeviceCLI property.
            get { return Device; }
        }

        /// <summary>
        /// Single jog that passes only a direction, unlike the repeat callbacks, which pass an
        /// explicit step.
        /// </summary>
        public void JogBack()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.Jog(PiezoJogDirection.Backward);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        public void JogForward()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.Jog(PiezoJogDirection.Forward);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        /// <summary>
        /// Returns null when the device check or read throws a DeviceException, so callers must
        /// handle a null result.
        /// </summary>
        public JogStepStruct GetJogSteps()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return Device.GetJogSteps();
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }

            return null;
        }

        public void SetJogSteps(JogStepStruct stepSizes)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetJogSteps(stepSizes);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        // JOGGING - from TMC or Joystick
        private bool IsJogging()
        {
            return _repeatTimer != null;
        }

        /// <summary>
        /// Starts a held jog for the UI: picks the step matching the display mode, then after 500
        /// ms jogs every 200 ms until StopJogging. Returns false only when a session already runs;
        /// if a DeviceException is reported, no timer is created and true is returned.
        /// </summary>
        public bool StartJogging(PiezoJogDirection direction, ControlDisplayModes mode)
        {
            if (IsJogging())
                return false;

            try
            {
                VerifyDeviceConnected(GetCurrentMethod());

                _repeatDirection = direction;
                // A mode not listed here leaves _repeatJogStep at its value from the previous
                // session.
                switch (mode)
                {
                    case ControlDisplayModes.VoltageMode:
                        _repeatJogStep = Device.GetJogSteps().VoltageStepSize;
                        break;
                    case ControlDisplayModes.PercentageMode:
                        _repeatJogStep = Device.GetJogSteps().PercentageStepSize;
                        break;
                    case ControlDisplayModes.PositionMode:
                        _repeatJogStep = Device.GetJogSteps().PositionStepSize;
                        break;
                }

                // Both counters restart so step escalation begins from the bottom of _repeatSteps
                // in each session.
                _repeatJogCount = 0;
                _repeatJogIndex = 0;

                // First tick after 500 ms, then every 200 ms; a System.Threading.Timer runs
                // callbacks on thread-pool threads, hence _busy and _lockObject.
                _repeatTimer = new Timer(RepeatJoggingCallback, _repeatJogStep, 500, 200);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }

            return true;
        }

        /// <summary>
        /// Joystick variant: takes the starting step from the device's jog parameters instead of
        /// the display mode and lets the caller choose the tick callback.
        /// </summary>
        private bool StartJogging(PiezoJogDirection direction, TimerCallback timerCallback)
        {
            if (IsJogging())
                return false;

            try
            {
                VerifyDeviceConnected(GetCurrentMethod());

                decimal stepDelay = 0;
                _repeatDirection = direction;

                // Reads the device's jog step into _repeatJogStep as the session's starting step.
                Device.GetJogParams(ref _repeatJogStep, ref stepDelay);

                _repeatJogCount = 0;
                _repeatJogIndex = 0;

                _repeatTimer = new Timer(timerCallback, _repeatJogStep, 500, 200);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }

            return true;
        }

        /// <summary>
        /// Held-button tick: jogs by the current step, and on the 9th, 19th, 29th and later such
        /// ticks raises the step to the first ladder entry above it.
        /// </summary>
        private void RepeatJoggingCallback(object state)
        {
            if (_busy)
                return;

            _busy = true;

            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.Jog(_repeatJogStep, _repeatDirection);
                // Example from 0.03: the index passes 0.01 and 0.02 and stops at 0.05, so the step
                // becomes 0.05; at tick 19 it passes 0.05 and becomes 0.10, then 0.20, then 1.00,
                // where the index stops at the last entry. A starting step above 1.00 is also set
                // to 1.00.
                if (++_repeatJogCount % 10 == 9)
                {
                    while (_repeatJogIndex < _repeatSteps.Length - 1 && _repeatJogStep >= _repeatSteps[_repeatJogIndex])
                        _repeatJogIndex++;
                    _repeatJogStep = _repeatSteps[_repeatJogIndex];
                }

            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
            finally
            {
                // Cleared in finally so a reported exception does not block later ticks.
                _busy = false;
            }
        }

        /// <summary>
        /// Value-axis tick: jogs by the latest stored step, or a tenth of it while fine jog is
        /// held, with no escalation.
        /// </summary>
        private void StoredRepeatJoggingCallback(object state)
        {
            if (_busy)
                return;

            _busy = true;

            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                decimal stepSize;
                // Decimal reads and writes are not atomic, so the step is copied under the same
                // lock JogByValue writes it with.
                lock (_lockObject)
                {
                    stepSize = _fineJog ? _storedJogStep / 10 : _storedJogStep;
                }
                Device.Jog(stepSize, _repeatDirection);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
            finally
            {
                _busy = false;
            }
        }

        /// <summary>
        /// Returns true even with no session running, so a button release or a zero axis value is
        /// always accepted; nulling the timer makes IsJogging false so a new session can start.
        /// </summary>
        public bool StopJogging()
        {
            if (!IsJogging())
                return true;

            _repeatTimer.Dispose();
            _repeatTimer = null;

            return true;
        }

        public void SetOpenLoopMode()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetPositionControlMode(PiezoControlModeTypes.OpenLoop);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        public void SetClosedLoopMode()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetPositionControlMode(PiezoControlModeTypes.CloseLoop);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        public void SetPositionControlMode(PiezoControlModeTypes mode)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetPositionControlMode(mode);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        /// <summary>
        /// Returns null after reporting a DeviceException.
        /// </summary>
        public FeedbackLoopConstants GetFeedbackLoopSettings()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return Device.GetFeedbackLoopPIconsts();
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }

            return null;
        }

        public void SetFeedbackLoopSettings(FeedbackLoopConstants feedbackLoopConstants)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetFeedbackLoopPIconsts(feedbackLoopConstants);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        public void SetZero()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetZero();
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        public void SetZeroOutput()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetZeroOutput();
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        public void SetOutputVoltage(decimal outputVoltage)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetOutputVoltage(outputVoltage);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        public void SetPercentageTravel(decimal percentageTravel)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetPercentageTravel(percentageTravel);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        public void SetPosition(decimal position)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetPosition(position);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        /// <summary>
        /// Returns zero when the check or read fails, so a zero result may mean a failure was
        /// reported.
        /// </summary>
        public decimal GetMaxTravel()
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return Device.GetMaxTravel();
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }

            return decimal.Zero;
        }

        /// <summary>
        /// Applies the settings, optionally persisting them, then passes them to UpdateActors with
        /// a null second argument; if SetSettings throws, UpdateActors is skipped.
        /// </summary>
        public void SetSettings(DeviceSettings deviceSettings, bool persist)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Device.SetSettings(deviceSettings, persist);
                Device.UpdateActors(deviceSettings, null);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        public abstract PiezoSettingsOptions GetSettingsOptions();

        /// <summary>
        /// Uses VerifyDevice rather than VerifyDeviceConnected, as do the property getters below,
        /// while the commands above use the connected check.
        /// </summary>
        public PiezoConfiguration GetPiezoConfiguration(string deviceID, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                return Device.GetPiezoConfiguration(deviceID, startupSettingsMode);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }

            return null;
        }

        /// <summary>
        /// Gets the physical information about the device.
        /// </summary>
        public PiezoDeviceSettings PiezoDeviceSettings
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return Device.PiezoDeviceSettings;
                }
                catch (DeviceException e)
                {
                    ReportDeviceExceptions(e);
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the status of the device.
        /// </summary>
        public IPiezoStatus Status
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
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the is settings known.
        /// </summary>
        /// <value>The is settings known.</value>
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
                }

                return false;
            }
        }

        #region HID Actions



        /// <summary>
        /// Adapt void commands to the bool-returning callbacks the HID actions take; they return
        /// true even when the command reported an exception.
        /// </summary>
        private bool SetClosedLoopModeEx()
        {
            SetClosedLoopMode();
            return true;
        }

        private bool SetOpenLoopModeEx()
        {
            SetOpenLoopMode();
            return true;
        }

        private bool SetZeroEx()
        {
            SetZero();
            return true;
        }

        private bool JogForwardEx()
        {
            JogForward();
            return true;
        }

        private bool JogBackwardEx()
        {
            JogBack();
            return true;
        }

        /// <summary>
        /// Axis handler: zero stops the session; otherwise it stores |value|/500 as the step, so
        /// 250 gives 0.5 forward and -100 gives 0.2 backward. If a session already runs only the
        /// step changes, so the direction chosen at start holds until a zero value stops it.
        /// </summary>
        private bool JogByValue(decimal value)
        {
            if (value == 0)
                return StopJogging();

            lock (_lockObject)
            {
                _storedJogStep = Math.Abs(value / 500);
            }

            return IsJogging() || StartJogging(value > 0 ? PiezoJogDirection.Forward : PiezoJogDirection.Backward, StoredRepeatJoggingCallback);
        }

        /// <summary>
        /// Read on each StoredRepeatJoggingCallback tick, so holding or releasing the button
        /// changes the step from the next tick on.
        /// </summary>
        private bool SetFineJog(bool fineJog)
        {
            _fineJog = fineJog;
            return true;
        }

        /// <summary>
        /// Registers this device's joystick actions after the base ones: fire buttons for single
        /// commands, hold buttons that start a jog on press and call StopJogging on release, and
        /// value inputs for axis jogging and step size.
        /// </summary>
        public override void PopulateHidInputs(string deviceID)
        {
            base.PopulateHidInputs(deviceID);

            HidActionManager actionManager = HidActionManager.Instance();


            actionManager.AddAction(new FireAction(deviceID, "Set Closed Loop", SetClosedLoopModeEx), "Fire 4");
            actionManager.AddAction(new FireAction(deviceID, "Set Open Loop", SetOpenLoopModeEx), "Fire 5");

            actionManager.AddAction(new FireAction(deviceID, "Zero", SetZeroEx), "Fire 1");
            actionManager.AddAction(new FireAction(deviceID, "Jog (forward)", JogForwardEx), "Fire 2");
            actionManager.AddAction(new FireAction(deviceID, "Jog (reverse)", JogBackwardEx), "Fire 3");
            // Both hold buttons and the Delta X axis share one timer, so whichever starts first
            // runs until it is stopped.
            actionManager.AddAction(new PressAction(deviceID, "Increase Output", () => StartJogging(PiezoJogDirection.Forward, RepeatJoggingCallback), StopJogging), "Hold Button 1");
            actionManager.AddAction(new PressAction(deviceID, "Decrease Output", () => StartJogging(PiezoJogDirection.Backward, RepeatJoggingCallback), StopJogging), "Hold Button 2");

            actionManager.AddAction(new ValueAction<decimal>(deviceID, "Jog Value", JogByValue), "Delta X");
            actionManager.AddAction(new PressAction(deviceID, "Fine Jog", () => SetFineJog(true), () => SetFineJog(false)), "Hold Button 3");

            actionManager.AddAction(new ValueAction<decimal>(deviceID, "Set Step Size", SetJogStepSize), "Delta 1");
        }

        /// <summary>
        /// Maps an input delta to a step of 1 plus percent/10 when positive or plus percent/100
        /// when negative, so 20 gives 3 and -50 gives 0.5, then clamps each step to at least 0.01
        /// and at most its own cap: 10 for percentage, a tenth of max travel for position, a tenth
        /// of max output voltage for voltage.
        /// </summary>
        private bool SetJogStepSize(decimal percent)
        {
            try
            {
                VerifyDevice(GetCurrentMethod());

                decimal newStep = 1;
                if (percent > 0)
                    newStep += newStep * percent / 10;
                if (percent < 0)
                    newStep += newStep * percent / 100;

                JogStepStruct jogStep = Device.GetJogSteps();
                jogStep.PercentageStepSize = Math.Max(Math.Min(newStep, 10), (decimal)0.01);
                // Example: a max travel of 20 caps the position step at 2, so an input of 20
                // stores 2 here while the percentage step keeps 3; an input of -100 gives 0,
                // raised to 0.01.
                jogStep.PositionStepSize = Math.Max(Math.Min(newStep, Device.GetMaxTravel() / 10), (decimal)0.01);
                jogStep.VoltageStepSize = Math.Max(Math.Min(newStep, Device.GetMaxOutputVoltage() / 10), (decimal)0.01);
                Device.SetJogSteps(jogStep);
                return true;
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }

            // Reached only after a reported DeviceException.
            return false;
        }

        #endregion HID Actions
    }
}
