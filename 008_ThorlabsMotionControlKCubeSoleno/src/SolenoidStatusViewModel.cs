using System.Linq.Expressions;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.KCube.SolenoidCLI;
using Thorlabs.MotionControl.KCube.SolenoidUI.Model;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KCube.SolenoidUI.ViewModels
{
    /// <summary>
    /// View model for the solenoid status panel, holding the last status snapshot and a locally
    /// tracked operating mode that the mode radio buttons bind to.
    /// </summary>
    public class SolenoidStatusViewModel : ObservableObject
    {
        #region Members
        private readonly KCubeSolenoidModel _solenoid;
        private SolenoidStatus.OperatingModes _operatingMode;
        private SolenoidStatus _status;
        private readonly ConnectionState _connectionState;
        #endregion

        #region Constructors
        public SolenoidStatusViewModel(KCubeSolenoidModel solenoid, ConnectionState connectionState)
        {
            _connectionState = connectionState;
            // Starts from a default status so the getters can read it before the first
            // UpdateStatus call.
            _status = new SolenoidStatus();
            _solenoid = solenoid;
            // The mode is cached separately so a user's choice shows at once, without waiting for
            // the device to report it back.
            _operatingMode = _status.OperatingMode;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Refreshes bindings only when the snapshot differs, unless update is true, which forces a
        /// refresh even with an identical status.
        /// </summary>
        public virtual void UpdateStatus(SolenoidStatus status, bool update)
        {
            if (!status.Equals(_status) || update)
            {
                _status = status;

                // The reported mode overwrites any locally chosen mode, so the device's view wins
                // on every changed status.
                _operatingMode = _status.OperatingMode;
                // Every derived property must be raised here, because each getter reads from
                // _status or _operatingMode; a property left out would show stale values.
                RaisePropertyChanged(() => ToggleCount);
                RaisePropertyChanged(() => SolenoidState);
                RaisePropertyChanged(() => OperatingMode);
                RaisePropertyChanged(() => OperatingState);
                RaisePropertyChanged(() => KeyEnabled);
                RaisePropertyChanged(() => IsEnabled);
                RaisePropertyChanged(() => IsSolenoidOpen);
                RaisePropertyChanged(() => IsRunning);
                RaisePropertyChanged(() => IsManualOperation);
                RaisePropertyChanged(() => IsSingleOperation);
                RaisePropertyChanged(() => IsAutoOperation);
                RaisePropertyChanged(() => IsTriggerOperation);
            }
        }

        #endregion

        #region Properties

        public ConnectionState State { get { return _connectionState; } }

        /// <summary>
        /// Gets the Toggle Count, which is the number of times the solenoid has toggled between open and close.
        /// </summary>
        public uint ToggleCount {
            get { return _status.ToggleCount; }
        }

        /// <summary>
        /// Gets the Solenoid State, i.e. is it open or closed.
        /// </summary>
        public SolenoidStatus.SolenoidStates SolenoidState
        {
            get { return _status.SolenoidState; }
        }

        /// <summary>
        /// Gets the whether the solenoid is Open
        /// true is Open, false is closed.
        /// </summary>
        public bool IsSolenoidOpen
        {
            get { return _status.SolenoidState == SolenoidStatus.SolenoidStates.SolenoidOpen; }
        }

        /// <summary>
        /// Gets the Operating State of the Solenoid.
        /// </summary>
        public SolenoidStatus.OperatingStates OperatingState
        {
            get { return _status.OperatingState; }
        }

        /// <summary>
        /// Gets the whether the Solenoid is Running
        /// </summary>
        public bool IsRunning
        {
            get { return _status.OperatingState == SolenoidStatus.OperatingStates.Running; }
        }

        /// <summary>
        /// Gets the Operating Mode of the Solenoid.
        /// </summary>
        public SolenoidStatus.OperatingModes OperatingMode
        {
            get { return _operatingMode; }
        }

        /// <summary>
        /// Gets the Is In Error of the Solenoid
        /// </summary>
        public bool IsInError
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether the Key is Enabled. The Key on the front panel of the KCube puts the KCube into local mode when the Key is Enabled.
        /// </summary>
        public bool KeyEnabled { get { return _status.KeyEnabled; } }

        /// <summary>
        /// Mirrors KeyEnabled so bindings can use the key state as the panel's enabled flag.
        /// </summary>
        public bool IsEnabled { get { return KeyEnabled; } }

        /// <summary>
        /// Gets or Sets whether the Solenoid is in Manual Operation mode. In manual mode the operation will follow the toggle settings on the KCube.
        /// </summary>
        public bool IsManualOperation
        {
            get { return _operatingMode == SolenoidStatus.OperatingModes.ManualMode; }
            set
            {
                // Setting false is ignored, because radio buttons clear the old choice by setting
                // it false; only the newly selected mode issues a command.
                if (value)
                    SetOperatingMode(SolenoidStatus.OperatingModes.ManualMode);
            }
        }

        /// <summary>
        /// Gets or Sets whether the Solenoid is in Single Shot Operation Mode. In single shot mode issue the Toggle command over the API to open and close the customer solenoid.
        /// </summary>
        public bool IsSingleOperation
        {
            get { return _operatingMode == SolenoidStatus.OperatingModes.SingleShotMode; }
            set
            {
                if (value)
                    SetOperatingMode(SolenoidStatus.OperatingModes.SingleShotMode);
            }
        }

        /// <summary>
        /// Gets or Sets whether the Solenoid is in Auto Pulse Operation Mode. In Auto Operation Mode the KCube will auto open the solenoid on connect.
        /// </summary>
        public bool IsAutoOperation
        {
            get { return _operatingMode == SolenoidStatus.OperatingModes.AutoMode; }
            set
            {
                if (value)
                    SetOperatingMode(SolenoidStatus.OperatingModes.AutoMode);
            }
        }

        /// <summary>
        /// Gets or Sets whether the Solenoid is in Trigger Operation Mode. In Trigger mode the KCube will open the Solenoid while the Hi to Lo input is high and closed when the input goes Low. The operation follows the Polarity that has been set in the settings.
        /// </summary>
        public bool IsTriggerOperation
        {
            get { return _operatingMode == SolenoidStatus.OperatingModes.TriggerMode; }
            set
            {
                if (value)
                    SetOperatingMode(SolenoidStatus.OperatingModes.TriggerMode);
            }
        }



        #endregion

        #region Commands

        /// <summary>
        /// Sends the mode to the device only when it differs from the cached one, so repeated
        /// selections do not resend the command.
        /// </summary>
        private void SetOperatingMode(SolenoidStatus.OperatingModes mode)
        {
            if (_operatingMode != mode)
            {

                // The device is told first, so if this call throws, the cache and bindings keep
                // the previous mode.
                _solenoid.Device.SetOperatingMode(mode);

                _operatingMode = mode;
                RaisePropertyChanged(() => OperatingMode);

                // All four mode flags are raised so the previously selected radio button clears as
                // well.
                RaisePropertyChanged(() => IsAutoOperation);
                RaisePropertyChanged(() => IsManualOperation);
                RaisePropertyChanged(() => IsSingleOperation);
                RaisePropertyChanged(() => IsTriggerOperation);
            }
        }

        #endregion
    }
}
