using Thorlabs.MotionControl.KCube.SolenoidCLI;
using System.Linq.Expressions;
using System.Data;
using Thorlabs.MotionControl.KCube.SolenoidUI.Model;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KCube.SolenoidUI.ViewModels
{
    /// <summary>
    /// Status view model for the panel; same as SolenoidStatusViewModel, except UpdateStatus
    /// reports whether anything changed and has no forced refresh.
    /// </summary>
    public class KCubeSolenoidStatusViewModel : ObservableObject
    {
        #region Members
        private readonly KCubeSolenoidModel _solenoid;
        private SolenoidStatus.OperatingModes _operatingMode;
        private SolenoidStatus _status;
        private readonly ConnectionState _connectionState;
        #endregion

        #region Constructors
        public KCubeSolenoidStatusViewModel(KCubeSolenoidModel solenoid, ConnectionState connectionState)
        {
            _connectionState = connectionState;
            _status = new SolenoidStatus();
            _solenoid = solenoid;
            // The mode is cached apart from _status so a user selection shows before the device
            // reports it.
            _operatingMode = _status.OperatingMode;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns true only when the new snapshot differs from the stored one and bindings were
        /// raised; callers can use false to skip further work.
        /// </summary>
        public virtual bool UpdateStatus(SolenoidStatus status)
        {
            if (!status.Equals(_status))
            {
                _status = status;

                // The reported mode replaces any locally chosen mode.
                _operatingMode = _status.OperatingMode;
                // Each property derived from _status or _operatingMode is raised; one left out
                // would keep showing old data.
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
                return true;
            }
            return false;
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

        public bool IsEnabled { get { return KeyEnabled; } }

        /// <summary>
        /// Gets or Sets whether the Solenoid is in Manual Operation mode. In manual mode the operation will follow the toggle settings on the KCube.
        /// </summary>
        public bool IsManualOperation
        {
            get { return _operatingMode == SolenoidStatus.OperatingModes.ManualMode; }
            set
            {
                // A false value is ignored because deselecting a radio button writes false; only
                // the selected mode sends a command.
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
        /// Skips the device call when the mode is unchanged, so reselecting does not resend it.
        /// </summary>
        private void SetOperatingMode(SolenoidStatus.OperatingModes mode)
        {
            if (_operatingMode != mode)
            {
                // The device call comes before the cache update, so a throw leaves the shown mode
                // as it was.
                _solenoid.Device.SetOperatingMode(mode);

                _operatingMode = mode;
                RaisePropertyChanged(() => OperatingMode);

                // All mode flags are raised so the old selection's radio button updates too.
                RaisePropertyChanged(() => IsAutoOperation);
                RaisePropertyChanged(() => IsManualOperation);
                RaisePropertyChanged(() => IsSingleOperation);
                RaisePropertyChanged(() => IsTriggerOperation);
            }
        }

        #endregion
    }
}
