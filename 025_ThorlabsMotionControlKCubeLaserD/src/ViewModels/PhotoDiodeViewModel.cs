/*
 * Runs the photodiode TIA gain adjustment and gain search as a section of the settings editor
 * instead of editing stored values. Turning EnableTIAGainAdjust on subscribes to the device's
 * StatusUpdate and enables adjustment. Each status event stores its snapshot and recomputes the
 * OverRange, UnderRange, InRange and FindingTIAGain flags. Turning it off stops any running
 * search, disables adjustment and unsubscribes. PutSettings and Reset both switch adjustment off.
 * The calibration commands start and stop FindTIAGain on the model, and starting needs the user's
 * confirmation.
 */
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
using Thorlabs.MotionControl.KCube.LaserDiodeUI.Model;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels
{
    public class PhotoDiodeViewModel : LaserSettingsViewModel
    {

        private readonly KCubeLaserDiodeModel _laserDiodeModel;
        private bool _enableTiaGainAdjust;
        /// <summary>
        /// Records whether Device_StatusUpdate is subscribed. This keeps StartAdjust from attaching
        /// the handler twice and lets StopAdjust detach it only when it is attached.
        /// </summary>
        private bool _connected;
        private bool _overRange;
        private bool _underRange;
        private bool _inRange;
        private bool _findingTIAGain;

        /// <summary>
        /// Null until the first status event arrives. UpdateRange treats null as all flags false.
        /// </summary>
        private LaserDiodeStatus _status;
        
        private ICommand _getCalibCommand;
        private ICommand _getStopCalibCommand;
        public ICommand ClickCalibCommand
        {
            // Each command is created on first read and then cached, so bindings always get the
            // same instance.
            get { return _getCalibCommand ?? (_getCalibCommand = new RelayCommand(CalibCommand)); }
        }
        public ICommand ClickStopCalibCommand
        {
            get { return _getStopCalibCommand ?? (_getStopCalibCommand = new RelayCommand(StopCalibCommand)); }
        }

        public PhotoDiodeViewModel(IEditableSource owner, KCubeLaserDiodeModel laserDiodeModel) : base(owner, false)
        {
            _laserDiodeModel = laserDiodeModel;
            _enableTiaGainAdjust = false;
        }

        public override void GetSettings(ILaserDiodeDeviceSettings deviceSettings, 
            DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // No values are loaded. Only ActiveSettings and IsValid are set, with IsValid true
            // only for ThorlabsLaserDiodeSettings that are default settings.
            var settings = deviceSettings as ThorlabsLaserDiodeSettings;
            ActiveSettings = true;
            IsValid = (settings != null) && settings.IsDefaultSettings;
        }

        public override void PutSettings(ILaserDiodeDeviceSettings deviceSettings)
        {
            // If adjustment was on, the setter has already called StopAdjust. The second call
            // resends the disable, but _connected is already false, so the handler is not removed
            // twice.
            EnableTIAGainAdjust = false;
            StopAdjust();
        }

        /// <summary>
        /// Does nothing when adjustment is already off.
        /// </summary>
        public override void Reset()
        {
            if (EnableTIAGainAdjust)
            {
                EnableTIAGainAdjust = false;
            }
        }

        public bool UnderRange
        {
            get { return _underRange; }
            set
            {
                _underRange = value;
                RaisePropertyChanged(() => UnderRange);
            }
        }

        public bool OverRange
        {
            get { return _overRange; }
            set
            {
                _overRange = value;
                RaisePropertyChanged(() => OverRange);
            }
        }

        public bool InRange
        {
            get { return _inRange; }
            set
            {
                _inRange = value;
                RaisePropertyChanged(() => InRange);
            }
        }

        public bool FindingTIAGain
        {
            get { return _findingTIAGain; }
            set
            {
                _findingTIAGain = value;
                RaisePropertyChanged(() => FindingTIAGain);
            }
        }

        private void CalibCommand()
        {
            // Only OK starts the search. Cancel, or closing the box, leaves the device untouched.
            if (MessageBox.Show("This process will turn On the laser briefly." + System.Environment.NewLine + "Press OK when ready or Cancel to abort.", "Warning",
                    MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
            {
                _laserDiodeModel.FindTIAGain(true);
            }
        }

        private void StopCalibCommand()
        {
            _laserDiodeModel.FindTIAGain(false);
        }

        public bool EnableTIAGainAdjust
        {
            get { return _enableTiaGainAdjust; }
            set
            {
                // Assigning the current value is ignored, so the device is not re-enabled or
                // re-disabled.
                if (_enableTiaGainAdjust != value)
                {
                    // Branches on the old value. Going from off to on clears FindingTIAGain and
                    // starts adjustment. Going from on to off stops any running search before
                    // disabling adjustment.
                    if (!_enableTiaGainAdjust)
                    {
                        FindingTIAGain = false;
                        StartAdjust();
                    }
                    else
                    {
                        if (FindingTIAGain)
                        {
                            FindingTIAGain = false;
                            StopCalibCommand();
                        }
                        StopAdjust();
                    }
                    // The field is set only after the device calls, so UpdateRange below sees the
                    // new state.
                    _enableTiaGainAdjust = value;
                    RaisePropertyChanged(() => EnableTIAGainAdjust);
                    // _status is not cleared when adjustment stops. On re-enable, the flags show
                    // the last snapshot received until a new event arrives.
                    UpdateRange();
                }
            }
        }

        private void UpdateRange()
        {
            if (EnableTIAGainAdjust && (_status != null))
            {
                OverRange = _status.TIA_OverLimit;
                UnderRange = _status.TIA_UnderLimit;
                // With neither limit flag set, InRange is true. With TIA_OverLimit set, OverRange
                // is true and InRange is false.
                InRange = !OverRange && !UnderRange;
                FindingTIAGain = _status.FindingTIAGain;
            }
            else
            {
                OverRange = false;
                UnderRange = false;
                InRange = false;
                FindingTIAGain = false;
            }
        }

        /// <summary>
        /// Handles every status event while subscribed: it stores the snapshot and then recomputes
        /// the range flags.
        /// </summary>
        private void Device_StatusUpdate(object sender, LaserDiodeStatusEventArgs e)
        {
            _status = e.Status;
            UpdateRange();
        }

        private void StartAdjust()
        {
            // The handler is attached only on the first start after a stop, but the enable is sent
            // to the device every time.
            if (!_connected)
            {
                _laserDiodeModel.Device.StatusUpdate += Device_StatusUpdate;
                _connected = true;
            }
            _laserDiodeModel.Device.EnableTIAGainAdjust(true);
        }

        private void StopAdjust()
        {
            // The disable is sent even when no handler is attached. Only the unsubscribe depends
            // on _connected.
            _laserDiodeModel.EnableTIAGainAdjust(false);
            if (_connected)
            {
                _laserDiodeModel.Device.StatusUpdate -= Device_StatusUpdate;
                _connected = false;
            }
        }
    }
}
