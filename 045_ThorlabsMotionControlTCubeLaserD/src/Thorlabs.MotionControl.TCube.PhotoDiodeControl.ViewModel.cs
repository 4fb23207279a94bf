/*
 * Runs a photodiode TIA gain adjustment session and reports whether the reading is under, over or
 * within range. Turning EnableTIAGainAdjust on subscribes to device status and enables adjustment.
 * Each status update is stored and the three range flags are recomputed. Turning it off,
 * PutSettings and Reset disable adjustment and unsubscribe. The calibrate command asks the model
 * to find the gain.
 */
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserDiodeCLI;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.Model;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels
{
    using Thorlabs.MotionControl.DeviceManagerCLI;
    
    /// <summary>
    /// ViewModel to help adjust the photodiode TIA gain.
    /// </summary>
    public class PhotoDiodeViewModel : LaserSettingsViewModel 
    {
        private readonly TCubeLaserDiodeModel _laserDiodeModel;

        private bool _enableTiaGainAdjust;
        /// <summary>
        /// Records whether Device_StatusUpdate is subscribed, so it is added and removed at most
        /// once.
        /// </summary>
        private bool _connected;
        private bool _overRange;
        private bool _underRange;
        private bool _inRange;

        /// <summary>
        /// Last status received. It is kept after a stop, but UpdateRange ignores it unless a
        /// session is on.
        /// </summary>
        private LaserDiodeStatus _status;
        private ICommand _getCalibCommand;

        public PhotoDiodeViewModel(IEditableSource owner, TCubeLaserDiodeModel laserDiodeModel)
            : base(owner, false)
        {
            _laserDiodeModel = laserDiodeModel;

            _enableTiaGainAdjust = false;
        }

        public ICommand ClickCalibCommand
        {
            get
            {
                // Created on first access and reused afterwards.
                return _getCalibCommand ?? (_getCalibCommand = new RelayCommand(CalibCommand));
            }
        }

        public override void GetSettings(ILaserDiodeDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            ThorlabsLaserDiodeSettings laserDiodeSettings = deviceSettings as ThorlabsLaserDiodeSettings;

            ActiveSettings = true;
            // Valid only for ThorlabsLaserDiodeSettings whose IsDefaultSettings is true; null or
            // another type gives false.
            IsValid = laserDiodeSettings != null && laserDiodeSettings.IsDefaultSettings;
        }

        public override void PutSettings(ILaserDiodeDeviceSettings deviceSettings)
        {
            // Runs whether or not a session is on, so the disable request is always sent.
            StopAdjust();
        }

        public override void Reset()
        {
            if (EnableTIAGainAdjust)
            {
                StopAdjust();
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

        private void CalibCommand()
        {
            // Works independently of the adjust session state held here.
            _laserDiodeModel.FindTIAGain();
        }
        public bool EnableTIAGainAdjust
        {
            get { return _enableTiaGainAdjust; }
            set
            {
                if (_enableTiaGainAdjust != value)
                {
                    // Branches on the old value; start or stop runs before the field changes.
                    if (!_enableTiaGainAdjust)
                    {
                        StartAdjust();
                    }
                    else
                    {
                        StopAdjust();
                    }

                    _enableTiaGainAdjust = value;
                    RaisePropertyChanged(() => EnableTIAGainAdjust);
                    
                    // Runs after the field is stored. Turning off clears all three flags; turning
                    // on reuses the last stored status, possibly from an earlier session.
                    UpdateRange();
                }
            }
        }

        private void UpdateRange()
        {
            if (EnableTIAGainAdjust && _status != null)
            {
                OverRange = _status.TIA_OverLimit;
                UnderRange = _status.TIA_UnderLimit;
                // For example, over false and under true gives InRange false; both false gives
                // InRange true.
                InRange = !(OverRange || UnderRange);
            }
            else
            {
                // With no session or no status yet, all three indicators are off, not "in range".
                OverRange = false;
                UnderRange = false;
                InRange = false;
            }
        }

        private void Device_StatusUpdate(object sender, LaserDiodeStatusEventArgs e)
        {
            // Stored first so UpdateRange reads this status.
            _status = e.Status;
            UpdateRange();
        }

        private void StartAdjust()
        {
            // Subscribes before enabling, so the first updates after enabling are caught.
            if (!_connected)
            {
                _laserDiodeModel.Device.StatusUpdate += Device_StatusUpdate;
                _connected = true;
            }

            _laserDiodeModel.Device.EnableTIAGainAdjust(true);
        }

        private void StopAdjust()
        {
            _laserDiodeModel.EnableTIAGainAdjust(false);

            if (_connected)
            {
                _laserDiodeModel.Device.StatusUpdate -= Device_StatusUpdate;
                _connected = false;
            }
        }
    }
}
