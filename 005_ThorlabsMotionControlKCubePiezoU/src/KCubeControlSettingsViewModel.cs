/*
 * Edits the piezo's voltage and jog step sizes on a settings page. The jog step is shown either as
 * a percentage of travel or, when the device reports a travel range, as a distance. The step size
 * is always held as a percentage in _percentage: GetSettings loads it from the device settings,
 * the property-changed handler converts each edit back to percent, and PutSettings writes that
 * percent out. UpdateMaxTravel rebuilds the step editor when the travel range changes, converting
 * between the two forms.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.KCube.PiezoUI.ViewModels
{
    public class KCubeControlSettingsViewModel : PiezoSettingsBaseViewModel<IPiezoDeviceSettings>
    {
        #region Fields

        private DecimalUpDownViewModel _voltageStepViewModel;
        private DecimalUpDownViewModel _percentageStepViewModel;
        
        /// <summary>
        /// A _maxTravel above zero means position mode, and _positionMode is always recomputed from
        /// it.
        /// </summary>
        private decimal _maxTravel;
        private bool _positionMode;
        private decimal _percentage;

        #endregion

        public KCubeControlSettingsViewModel(IEditableSource owner) : base(owner, false)
        {
            _maxTravel = 0;
            _positionMode = false;
            _percentage = 0;
        }

        #region Event Handlers

        /// <summary>
        /// Keeps _percentage current as the user edits. In position mode the edited distance is
        /// converted, so 5 with _maxTravel 20 becomes 25.
        /// </summary>
        private void PercentageStepViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(DecimalUpDownViewModel.Value))
                return;

            if (_positionMode)
                _percentage = ToPercentage(_percentageStepViewModel.Value);
            else
                _percentage = _percentageStepViewModel.Value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Remembers the previous mode, so a position-to-position change keeps the editor's current
        /// distance, while a switch into position mode converts the stored percentage instead. The
        /// handler is detached before the editor is replaced and attached to the new one. Nothing
        /// is rebuilt before GetSettings has created an editor.
        /// </summary>
        public void UpdateMaxTravel(decimal maxTravel)
        {
            var positionMode = _positionMode;
            _maxTravel = maxTravel;
            _positionMode = _maxTravel > 0;

            if (_percentageStepViewModel != null)
            {
                PercentageStepViewModel.PropertyChanged -= PercentageStepViewModel_PropertyChanged;

                if (_positionMode)
                {
                    var value = positionMode ? _percentageStepViewModel.Value : FromPercentage(_percentage);
                    PercentageStepViewModel = new DecimalUpDownViewModel(_owner, value, 0.01M, _maxTravel, 0.1M, DisplayUnits(2), "Position Step Size");
                }
                else
                {
                    PercentageStepViewModel = new DecimalUpDownViewModel(_owner, _percentage, 0.01M, 100, 0.1M, DisplayUnits(1), "Percentage Step Size");
                }

                PercentageStepViewModel.PropertyChanged += PercentageStepViewModel_PropertyChanged;
            }
        }

        #region Conversion

        /// <summary>
        /// Used only in position mode, where _maxTravel is above zero. For example, 0.003 of 20
        /// gives 0.015, which rounds away from zero to 0.02, and 25 of 20 gives 125, which is
        /// clamped to 100.
        /// </summary>
        private decimal ToPercentage(decimal position)
        {
            var percentage = position * 100 / _maxTravel;
            // Round to specified decimal places.
            decimal percentageRounded = Math.Round(percentage, 2, MidpointRounding.AwayFromZero);

            // Ensure percentage only occurs between 0.01 M and 100.0M otherwise error occurs.
            return Math.Min(Math.Max(percentageRounded, 0.01M), 100.0M);
        }

        /// <summary>
        /// Inverse of ToPercentage: 10 percent of 20 gives 2.00, and the result is kept between
        /// 0.01 and _maxTravel.
        /// </summary>
        private decimal FromPercentage(decimal percentage)
        {
            var position = percentage * _maxTravel / 100;
            // Round to specified decimal places.
            decimal positionRounded = Math.Round(position, 2, MidpointRounding.AwayFromZero);

            // Ensure position only occurs between 0.01M and the maximum travel otherwise error occurs.
            return Math.Min(Math.Max(positionRounded, 0.01M), _maxTravel);
        }

        #endregion

        #region ISettingsBaseViewModel Members

        /// <summary>
        /// IsValid stays false unless the settings carry a Control section; without one, the
        /// previous editors and _percentage are left as they were. A travel range of zero, or
        /// settings without a travel range, select percentage mode.
        /// </summary>
        public override void GetSettings(IPiezoDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            _maxTravel = 0;

            if (deviceSettings is IPiezoTravelRangeSettings trSettings)
            {
                var settings = trSettings.TravelRangeSettings;
                if (settings.MaxTravelRange > 0)
                {
                    _maxTravel = settings.MaxTravelRange;
                }
            }

            _positionMode = _maxTravel > 0;

            if (deviceSettings.Control != null)
            {
                _updateOwner = false;
                // The voltage step editor takes 0.01 as its lower bound and 75 as its upper bound.
                VoltageStepViewModel = new DecimalUpDownViewModel(_owner, deviceSettings.Control.VoltageStepSize, 0.01M, 75, 0.1M, DisplayUnits(0));

                // We'll use whatever was set previously.
                // This allows us to alter the currentmode withouth losing settings.
                _percentage = deviceSettings.Control.PercentageStepSize;

                // _positionMode follows the _maxTravel value read above.
                if (_positionMode)
                {
                    PercentageStepViewModel = new DecimalUpDownViewModel(_owner, FromPercentage(_percentage), 0.01M, _maxTravel, 0.1M, DisplayUnits(2), "Position Step Size");
                }
                else
                {
                    PercentageStepViewModel = new DecimalUpDownViewModel(_owner, _percentage, 0.01M, 100, 0.1M, DisplayUnits(1), "Percentage Step Size");
                }

                PercentageStepViewModel.PropertyChanged += PercentageStepViewModel_PropertyChanged;

                _updateOwner = true;
                ActiveSettings = deviceSettings.Control.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        /// <summary>
        /// Writes _percentage rather than the step editor's value, so a distance entered in
        /// position mode is stored as its percentage. GetSettings must have created the voltage
        /// editor first.
        /// </summary>
        public override void PutSettings(IPiezoDeviceSettings deviceSettings)
        {
            var settings = deviceSettings.Control;
            if (settings != null)
            {
                settings.VoltageStepSize = _voltageStepViewModel.Value;
                settings.PercentageStepSize = _percentage;
            }
        }

        #endregion

        #endregion

        #region Properties

        public DecimalUpDownViewModel VoltageStepViewModel
        {
            get { return _voltageStepViewModel; }
            set
            {
                _voltageStepViewModel = value; 
                RaisePropertyChanged(() => VoltageStepViewModel);
            }
        }

        public DecimalUpDownViewModel PercentageStepViewModel
        {
            get { return _percentageStepViewModel; }
            set
            {
                _percentageStepViewModel = value; 
                RaisePropertyChanged(() => PercentageStepViewModel);
            }
        }

        #endregion
    }

}
