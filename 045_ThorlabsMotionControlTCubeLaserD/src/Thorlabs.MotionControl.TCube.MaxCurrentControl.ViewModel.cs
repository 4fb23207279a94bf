/*
 * Runs a live adjustment of the max-current digital potentiometer and shows the measured current
 * meanwhile. Turning EnableMaxAdjust on calls StartAdjust, which records the first pot value,
 * subscribes to device status for MaxCurrentReal and enables adjustment on the model. Turning it
 * off, PutSettings and Reset call StopAdjust, which disables adjustment, unsubscribes and requests
 * the resulting limit. MaxCurrent and EnableLaserDiode are ignored while no session is on.
 */
using System;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserDiodeCLI;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.Model;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels
{
    using Thorlabs.MotionControl.DeviceManagerCLI;
    
    /// <summary>
    /// ViewModel to help adjust MaxCurrent DigPot.
    /// </summary>
    public class MaxCurrentViewModel : LaserSettingsViewModel 
    {
        private readonly TCubeLaserDiodeModel _laserDiodeModel;

        private bool _enableMaxAdjust;
        private bool _enableLaserDiode;
        private short _maxCurrent;
        private decimal _maxCurrentReal;
        /// <summary>
        /// Set on the first StartAdjust only and never cleared, so every later Reset restores that
        /// first value.
        /// </summary>
        private short? _startingCurrent;

        /// <summary>
        /// Records whether Device_StatusUpdate is subscribed, so repeated starts or stops don't add
        /// or remove it twice.
        /// </summary>
        private bool _connected;

        public MaxCurrentViewModel(IEditableSource owner, TCubeLaserDiodeModel laserDiodeModel)
            : base(owner, false)
        {
            _laserDiodeModel = laserDiodeModel;

            _enableMaxAdjust = false;
            _enableLaserDiode = false;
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
            // Nothing is copied into deviceSettings; any session is ended and the adjusted pot
            // value is kept, since reset is false.
            StopAdjust(false);
        }

        public override void Reset()
        {
            if (EnableMaxAdjust)
            {
                // Ends the session and writes the recorded starting value back to the pot.
                StopAdjust(true);
            }
        }

        public bool EnableMaxAdjust
        {
            get { return _enableMaxAdjust; }
            set
            {
                if (_enableMaxAdjust != value)
                {
                    // Branches on the old value before it is stored. StopAdjust therefore still
                    // sees _enableMaxAdjust true and sends the disable to the model.
                    if (!_enableMaxAdjust)
                    {
                        StartAdjust();
                    }
                    else
                    {
                        StopAdjust(false);
                    }

                    _enableMaxAdjust = value;
                    RaisePropertyChanged(() => EnableMaxAdjust);

                    //reset laser diode state.
                    if (_enableLaserDiode)
                    {
                        // Cleared without calling the model, because the start or stop call above
                        // has already sent the state.
                        _enableLaserDiode = false;
                        RaisePropertyChanged(() => EnableLaserDiode);
                    }
                }
            }
        }

        public bool EnableLaserDiode
        {
            get { return _enableLaserDiode; }
            set
            {
                // Ignored when no session is on or the value is unchanged; otherwise both flags
                // are sent together.
                if (_enableMaxAdjust && _enableLaserDiode != value)
                {
                    _enableLaserDiode = value;
                    RaisePropertyChanged(() => EnableLaserDiode);
                    _laserDiodeModel.EnableMaxCurrentAdjust(_enableMaxAdjust, _enableLaserDiode);
                }
            }
        }


        public short MaxCurrent
        {
            get { return _maxCurrent; }
            set
            {
                // Only reaches the device during a session; a repeat of the current value sends
                // nothing.
                if (_enableMaxAdjust && _maxCurrent != value)
                {
                    _maxCurrent = value;
                    RaisePropertyChanged(() => MaxCurrent);
                    _laserDiodeModel.SetMaxCurrentDigPot(_maxCurrent);
                }

            }
        }

        public decimal MaxCurrentReal
        {
            get { return _maxCurrentReal; }
            set
            {
                _maxCurrentReal = value;
                RaisePropertyChanged(() => MaxCurrentReal);
            }
        }

        private void Device_StatusUpdate(object sender, LaserDiodeStatusEventArgs e)
        {
            // Called on each device status update while subscribed; MaxCurrentReal shows the
            // actual current.
            MaxCurrentReal = e.Status.ActualCurrent;
        }

        private void StartAdjust()
        {
            if (!_startingCurrent.HasValue)
            {
                // The pot reading is raised to at least 20. A reading of 5 starts at 20, while 150
                // stays 150.
                _startingCurrent = (short)Math.Max(_laserDiodeModel.GetMaxCurrentDigPot(), 20);
                // Sets the field, not the property. The property would be ignored here because
                // _enableMaxAdjust is still false.
                _maxCurrent = _startingCurrent.Value;
                RaisePropertyChanged(() => MaxCurrent);
            }

            if (!_connected)
            {
                _laserDiodeModel.Device.StatusUpdate += Device_StatusUpdate;
                _connected = true;
            }

            // Passes the current laser diode flag so the model gets both states together.
            _laserDiodeModel.EnableMaxCurrentAdjust(true, _enableLaserDiode);
        }

        private void StopAdjust(bool reset)
        {
            if (_enableMaxAdjust)
            {
                // The pot is restored only on Reset, and only if a start value was recorded.
                if (reset && _startingCurrent.HasValue)
                {
                    _laserDiodeModel.SetMaxCurrentDigPot(_startingCurrent.Value);
                }

                _laserDiodeModel.EnableMaxCurrentAdjust(false, false);
            }

            if (_connected)
            {
                _laserDiodeModel.Device.StatusUpdate -= Device_StatusUpdate;
                _connected = false;
            }

            // Runs on every stop, including the PutSettings call when no session was on.
            _laserDiodeModel.RequestLaserDiodeMaxCurrentLimit();
        }
    }
}
