/*
 * Wraps one Polarizer device for the UI, on top of GenericDeviceModel. Most calls verify the
 * device first. Any DeviceException goes to ReportDeviceExceptions and becomes a fallback return
 * such as false, 0, null or MotorStates.NotReferenced, so callers see no exception. SetPositions
 * and HomeAll work through the paddles one at a time while IsModelBusy is set. When Stop clears
 * that flag they skip the paddles not yet reached, which can only happen mid-loop from another
 * thread. A continuous move lowers the velocity and remembers the old one in shared fields, and
 * the matching stop halts the device and puts the old velocity back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.PolarizerCLI;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Joystick.Model.ActionManager;

namespace Thorlabs.MotionControl.PolarizerUI.Model
{
    public class PolarizerModel : GenericDeviceModel
    {
        private readonly Polarizer _polarizer;
        /// <summary>
        /// Velocity read just before a continuous move slows the device; it stays null until the
        /// first continuous move, so MoveContinuousStop then has nothing to restore.
        /// </summary>
        private ushort? _normalVelocity;
        /// <summary>
        /// Changed only through SetContinuousMove.
        /// </summary>
        private bool _continuousMove = false;
        private bool _isModelBusy;

        public event Action<PolarizerModel> IsModelBusyChanged;
        /// <summary>
        /// The setter raises IsModelBusyChanged only on a real change, so setting true twice fires
        /// once.
        /// </summary>
        public bool IsModelBusy 
        {
            get { return _isModelBusy;}
            set
            {
                if (_isModelBusy == value)
                    return;

                _isModelBusy = value;
                IsModelBusyChanged?.Invoke(this);
            }
        }

        public PolarizerModel(Polarizer polarizer)
        {
            _polarizer = polarizer;
        }
        
        #region Methods

        /// <summary>
        /// Returns false without touching the device when the paddle is disabled or the device
        /// reports busy, and also when MoveTo throws a DeviceException. A paddle already at the
        /// target is not moved but still returns true, so true means the paddle is there or was
        /// sent there.
        /// </summary>
        public bool MovePaddle(PolarizerPaddles paddle, decimal position)
        {
            if (_polarizer.IsPaddleEnabled(paddle) && !_polarizer.IsDeviceBusy)
            {
                try
                {
                    if (_polarizer.Position(paddle) != position)
                    {
                        _polarizer.MoveTo(position, paddle, 30000);
                    }

                    return true;

                }
                catch (DeviceException e)
                {
                    ReportDeviceExceptions(e);
                }
            }

            return false;
        }

        /// <summary>
        /// Same guards as MovePaddle: false when the paddle is disabled, the device is busy or
        /// homing throws; otherwise true.
        /// </summary>
        public bool Home(PolarizerPaddles paddle)
        {
            if (_polarizer.IsPaddleEnabled(paddle) && !_polarizer.IsDeviceBusy)
            {
                try
                {
                    _polarizer.Home(paddle, 30000);
                    return true;
                }
                catch (DeviceException e)
                {
                    ReportDeviceExceptions(e);
                }
            }

            return false;
        }

        /// <summary>
        /// Paddles whose numeric value exceeds the device's paddle count are skipped. Any paddle
        /// that passes must have a key in positions, or the indexer throws KeyNotFoundException.
        /// MovePaddle's result is not checked, so "Success" comes back even if a paddle was
        /// refused.
        /// </summary>
        public string SetPositions(Dictionary<PolarizerPaddles, decimal> positions)
        {
            IsModelBusy = true;
            int paddleCount = Polarizer.GetPaddleCount();
            for (var paddle = PolarizerPaddles.Paddle1; paddle <= PolarizerPaddles.Paddle3; paddle++)
            {
                if ((int)paddle <= paddleCount)
                {
                    // Rechecked for each paddle so that clearing the flag with Stop prevents the
                    // remaining moves.
                    if (IsModelBusy)
                    {
                        MovePaddle(paddle, positions[paddle]);
                    }
                }
                // The 500 ms pause follows every paddle value visited, skipped or not, and blocks
                // the calling thread.
                System.Threading.Thread.Sleep(500);
            }
            IsModelBusy = false;
            return "Success";
        }
        
        /// <summary>
        /// Paddles are homed in list order, and one listed twice is homed twice. Each entry is
        /// followed by a 500 ms pause. "Success" is returned regardless of what Home returned.
        /// </summary>
        public string HomeAll(List<PolarizerPaddles> paddles)
        {
            IsModelBusy = true;
            var paddleCount = Polarizer.GetPaddleCount();
            foreach (PolarizerPaddles paddle in paddles)
            {
                if ((int)paddle <= paddleCount)
                {
                    if (IsModelBusy)
                    {
                        this.Home(paddle);
                    }
                }
                System.Threading.Thread.Sleep(500);
            }
            IsModelBusy = false;
            return "Success";
        }

        /// <summary>
        /// Sends nothing to the device, so a move already started carries on; only the remaining
        /// paddles of a running batch are skipped.
        /// </summary>
        public void Stop()
        {
            IsModelBusy = false;
        }

        /// <summary>
        /// Unlike MovePaddle, this checks neither busy state nor the current position. The int is
        /// cast to uint unchecked, so a negative position becomes a large value.
        /// </summary>
        public void SetPosition(int position, PolarizerPaddles paddle)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());

                if (!_polarizer.IsPaddleEnabled(paddle))
                {
                    // StackFrame(1) takes the name of the method that called SetPosition, not
                    // SetPosition itself.
                    throw new DeviceNotEnabledException(DeviceID,
                        new System.Diagnostics.StackFrame(1, true).GetMethod().Name, "Device not enabled");
                }

                Polarizer.MoveTo((uint) position, paddle);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }

        /// <summary>
        /// After a reported failure this returns 0, which callers cannot tell apart from a real
        /// zero position.
        /// </summary>
        public decimal GetPosition(PolarizerPaddles paddle)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                return Polarizer.Position(paddle);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
                return 0;
            }
        }
        
        
        /// <summary>
        /// Same as the two-argument overload, but it also stores deviceData on the returned
        /// configuration; returns null after a reported failure.
        /// </summary>
        public PolarizerConfiguration GetDeviceConfiguration(string deviceID, string deviceData,
            DeviceSettingsUseOptionType startupSettingsMode)
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                var config = Polarizer.GetDeviceConfiguration(deviceID, startupSettingsMode);
                config.DeviceData = deviceData;
                return config;
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
                return null;
            }
        }

        public PolarizerConfiguration GetDeviceConfiguration(string deviceID, DeviceSettingsUseOptionType startupSettingsMode)
        {
            try
            {
                VerifyDevice(GetCurrentMethod());
                return Polarizer.GetDeviceConfiguration(deviceID, startupSettingsMode);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
                return null;
            }
        }

        /// <summary>
        /// The settings are applied to the device first and then passed to UpdateActors; if
        /// SetSettings throws, UpdateActors is not reached.
        /// </summary>
        public void SetSettings(DeviceSettings deviceSettings, bool persist)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());
                Polarizer.SetSettings(deviceSettings, persist);
                Polarizer.UpdateActors(deviceSettings);
            }
            catch (DeviceException e)
            {
                ReportDeviceExceptions(e);
            }
        }
        #endregion

        #region Properties
        public ThorlabsPolarizerSettings PolarizerDeviceSettings
        {
            get
            {
                try
                {
                    this.VerifyDevice(GetCurrentMethod());
                    return Polarizer.PolarizerDeviceSettings;
                }
                catch (DeviceException e)
                {
                    this.ReportDeviceExceptions(e);
                    return null;
                }
            }
        }

        public StatusBase Status(PolarizerPaddles paddle)
        {
            try
            {
                this.VerifyDevice(GetCurrentMethod());
                return Polarizer.Status(paddle);
            }
            catch (DeviceException e)
            {
                this.ReportDeviceExceptions(e);
                return null;
            }
        }

        public MotorStates State
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());
                    return Polarizer.State;
                }
                catch (DeviceException e)
                {
                    ReportDeviceExceptions(e);
                    return MotorStates.NotReferenced;
                }
            }
        }
       
        /// <summary>
        /// A failure reads as false, the same as settings not yet known.
        /// </summary>
        public bool IsSettingsKnown
        {
            get
            {
                try
                {
                    this.VerifyDevice(GetCurrentMethod());
                    return Polarizer.IsSettingsKnown;
                }
                catch (DeviceException e)
                {
                    this.ReportDeviceExceptions(e);
                    return false;
                }
            }
        }

        /// <summary>
        /// Polarizer, BaseDevice and Controller all return the same instance passed to the
        /// constructor.
        /// </summary>
        public Polarizer Polarizer { get { return _polarizer; } }
        public override IGenericDeviceCLI BaseDevice { get { return _polarizer; } }
        public override IGenericCoreDeviceCLI Controller { get { return _polarizer; } }
        #endregion

        /// <summary>
        /// The as cast leaves DeviceInfo null when the info is not a SingleDeviceInfo, and that
        /// value still goes to VerifyDeviceInfoSerialNo.
        /// </summary>
        public override void FetchDeviceInfo()
        {
            DeviceInfo = GetDeviceInfo(DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public SingleDeviceInfo DeviceInfo { get; private set; }

        public override void PopulateHidInputs(string deviceID)
        {
            base.PopulateHidInputs(deviceID);
            // Called after the base setup; the returned value is dropped.
            Joystick.Model.ActionManager.HidActionManager.Instance();
        }

        /// <summary>
        /// Jogs go straight to the device with no connection check or exception handling.
        /// </summary>
        public void JogBack(PolarizerPaddles paddle)
        {
            Polarizer.MoveJog(MotorDirection.Backward, paddle);
        }

        public void JogForward(PolarizerPaddles paddle)
        {
            Polarizer.MoveJog(MotorDirection.Forward, paddle);
        }

        public bool InContinuousMove => _continuousMove;

        /// <summary>
        /// Returns true only when the flag actually changes, so a second start while moving, or a
        /// stop with none running, does nothing.
        /// </summary>
        private bool SetContinuousMove(bool continuousMove)
        {
            if (_continuousMove != continuousMove)
            {
                _continuousMove = continuousMove;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Saves the current velocity, sets it to 10 and sends the paddle toward position 0; the
        /// move lasts until MoveContinuousStop.
        /// </summary>
        public void MoveContinuousBack(PolarizerPaddles paddle)
        {
            if (SetContinuousMove(true))
            {
                var param = this.Polarizer.GetPolParams();
                this._normalVelocity = param.Velocity;
                param.Velocity = (ushort)10;
                this.Polarizer.SetPolParams(param);
                this.Polarizer.MoveTo(0, paddle);
            }
        }

        /// <summary>
        /// Same as MoveContinuousBack, but heads for GetMaxTravel().
        /// </summary>
        public void MoveContinuousForward(PolarizerPaddles paddle)
        {
            if (SetContinuousMove(true))
            {
                var param = this.Polarizer.GetPolParams();
                this._normalVelocity = param.Velocity;
                param.Velocity = (ushort)10;
                this.Polarizer.SetPolParams(param);
                this.Polarizer.MoveTo(this.Polarizer.GetMaxTravel(), paddle);
            }
        }

        /// <summary>
        /// Stop() takes no paddle, so the whole device is halted before the saved velocity is
        /// written back.
        /// </summary>
        public void MoveContinuousStop(PolarizerPaddles paddle)
        {
            if (SetContinuousMove(false))
            {
                this.Polarizer.Stop();

                if (_normalVelocity.HasValue)
                {
                    var param = this.Polarizer.GetPolParams();
                    param.Velocity = _normalVelocity.Value;
                    this.Polarizer.SetPolParams(param);
                }
            }
        }
    }
}
