/*
 * Exposes a solenoid's live status to the UI and lets the UI switch the operating mode.
 * UpdateStatus replaces the stored status snapshot and, only when the new status differs, raises
 * change notifications for every derived property. The mode setters send the chosen mode to the
 * device through the model. The operating mode is cached apart from the snapshot, so a selection
 * shows at once; the next differing status overwrites it with the mode the device reports.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.TCube.SolenoidUI.Model;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.TCube.SolenoidCLI;

namespace Thorlabs.MotionControl.TCube.SolenoidUI.ViewModels
{
    public class SolenoidStatusViewModel : ObservableObject
    {
        private readonly TCubeSolenoidModel _solenoid;
        private SolenoidStatus.OperatingModes _operatingMode;
        private SolenoidStatus _status;

        private readonly ConnectionState _connectionState;

        public SolenoidStatusViewModel(TCubeSolenoidModel solenoid, ConnectionState connectionState)
        {
            _connectionState = connectionState;
            // Starting from a default status lets every getter return a value before the first
            // UpdateStatus.
            _status = new SolenoidStatus();
            _solenoid = solenoid;
            _operatingMode = _status.OperatingMode;
        }

        public virtual void UpdateStatus(SolenoidStatus status)
        {
            // status must not be null, since Equals is called on it; an equal status is ignored,
            // so identical repeated updates raise no notifications.
            if (status.Equals(_status) == false)
            {
                _status = status;
                // Resyncs the cached mode with the status, discarding any mode set locally since
                // the last change.
                _operatingMode = _status.OperatingMode;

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

        public ConnectionState State
        {
            get { return _connectionState; }
        }

        public uint ToggleCount
        {
            get { return _status.ToggleCount; }
        }


        //SolenoidStatus
        public SolenoidStatus.SolenoidStates SolenoidState
        {
            get { return _status.SolenoidState; }
        }

        public bool IsSolenoidOpen
        {
            get { return _status.SolenoidState == SolenoidStatus.SolenoidStates.Open; }
        }

        //OperatingState
        public SolenoidStatus.OperatingStates OperatingState
        {
            get { return _status.OperatingState; }
        }

        public bool IsRunning
        {
            get { return _status.OperatingState == SolenoidStatus.OperatingStates.Running; }
        }

        //OperatingMode
        public SolenoidStatus.OperatingModes OperatingMode
        {
            get { return _operatingMode; }
        }

        public bool IsInError
        {
            get { return false; }
        }

        public bool KeyEnabled
        {
            get { return _status.KeyEnabled; }
        }

        public bool IsEnabled
        {
            get { return KeyEnabled; }
        }
        //-------------------------------------------------------------------
        public bool IsManualOperation
        {
            get { return _operatingMode == SolenoidStatus.OperatingModes.Manual; }
            // Only a true value acts and false is ignored, so clearing one mode option sends
            // nothing; the mode changes only when another option is set.
            set { if (value) SetOperatingMode(SolenoidStatus.OperatingModes.Manual); }
        }

        public bool IsSingleOperation
        {
            get { return _operatingMode == SolenoidStatus.OperatingModes.Single; }
            set { if (value) SetOperatingMode(SolenoidStatus.OperatingModes.Single); }
        }

        public bool IsAutoOperation
        {
            get { return _operatingMode == SolenoidStatus.OperatingModes.Auto; }
            set { if (value) SetOperatingMode(SolenoidStatus.OperatingModes.Auto); }
        }

        public bool IsTriggerOperation
        {
            get { return _operatingMode == SolenoidStatus.OperatingModes.Trigger; }
            set { if (value) SetOperatingMode(SolenoidStatus.OperatingModes.Trigger); }
        }

        private void SetOperatingMode(SolenoidStatus.OperatingModes mode)
        {
            // An unchanged mode is not sent to the device again; the cache is updated after the
            // device call, so if that call throws, the displayed mode stays as it was.
            if (_operatingMode != mode)
            {
                _solenoid.Device.SetOperatingMode(mode);
                _operatingMode = mode;

                RaisePropertyChanged(() => OperatingMode);

                // All four mode flags are notified because selecting one clears the others.
                RaisePropertyChanged(() => IsAutoOperation);
                RaisePropertyChanged(() => IsManualOperation);
                RaisePropertyChanged(() => IsSingleOperation);
                RaisePropertyChanged(() => IsTriggerOperation);
            }
        }

    }
}
