/*
 * Edits a piezo stage's travel range and whether the stage position is used, working on the
 * TravelRangeSettings of device settings that implement IPiezoTravelRangeSettings. GetSettings
 * loads the flag and a rounded travel value into an up-down editor, and PutSettings copies both
 * back. Each flag change, and each valid change of the editor's value, passes the current flag and
 * travel to the UpdateSettingsUIDelegate given to the constructor.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;
using System.ComponentModel;
using System.Windows;

namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    public class PiezoTravelRangeSettingsViewModel : PiezoSettingsBaseViewModel<IPiezoDeviceSettings>
    {
        /// <summary>
        /// Receives the ShowTravelRange flag first and the editor's travel value second.
        /// </summary>
        public delegate void UpdateSettingsUIDelegate(bool position, decimal maxTravel);

        private DecimalUpDownViewModel _travelRange;
        private bool _showTravelRange;
        private UpdateSettingsUIDelegate _updateUI;

        public PiezoTravelRangeSettingsViewModel(IEditableSource owner, UpdateSettingsUIDelegate updateUI) : base(owner, false)
        {
            _updateUI = updateUI;
            _showTravelRange = false;            
        }

        public override void GetSettings(IPiezoDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;

            var piezoTravelRangeSettings = deviceSettings as IPiezoTravelRangeSettings;
            // Settings without travel-range support show an error and return with IsValid still
            // false and nothing loaded.
            if (piezoTravelRangeSettings == null)
            {
                MessageBox.Show("Settings not available", "Error");
                return;
            }

            PiezoTravelRangeSettings travelRangeSettings = piezoTravelRangeSettings.TravelRangeSettings;
        
            _updateOwner = false;
            // Setting the property runs UpdateUI at once, but that call does nothing while no
            // editor exists yet, so UpdateUI is called again below.
            ShowTravelRange = travelRangeSettings.UseStagePosition;

            // The stored travel is rounded to two decimals, halves away from zero (12.345 becomes
            // 12.35), and the editor allows 0.01 to 200 in 0.01 steps, in micrometres.
            TravelRange = new DecimalUpDownViewModel(_owner, 
                                                     decimal.Round(travelRangeSettings.PiezoStageTravel, 2, System.MidpointRounding.AwayFromZero),
                                                     0.01m, 200, 0.01m, SIUnitHelper.GetSIUnitSymbol(SIUnitHelper.SIUnitPrefix.micro, SIUnitHelper.SIUnitQuantity.meter), "Travel Range");
            ((ObservableObject)TravelRange).PropertyChanged += TravelRangeOnPropertyChanged;
           
            UpdateUI();
            _updateOwner = true;

            // Unlike the feedback loop editor, whether these settings are active depends on the
            // settings object and the load option.
            ActiveSettings = travelRangeSettings.IsActiveSettings(settingsLoadOption);
            IsValid = true;
        }

        private void TravelRangeOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only a change of Value that the editor reports as valid reaches the callback.
            if (propertyChangedEventArgs.PropertyName == "Value" && _travelRange.IsInvalid == false)
            {
                UpdateUI();
            }
        }

        public override void PutSettings(IPiezoDeviceSettings deviceSettings)
        {
            var piezoTravelRangeSettings = deviceSettings as IPiezoTravelRangeSettings;
            if (piezoTravelRangeSettings == null)
            {
                MessageBox.Show("Settings not available", "Error");
                return;
            }

            PiezoTravelRangeSettings travelRangeSettings = piezoTravelRangeSettings.TravelRangeSettings;
            travelRangeSettings.UseStagePosition = _showTravelRange;
            // Writes the editor's current value without checking its IsInvalid flag.
            travelRangeSettings.PiezoStageTravel = _travelRange.Value;
        }

        public DecimalUpDownViewModel TravelRange
        {
            get
            {
                return _travelRange;
            }

            set
            {
                _travelRange = value;
                RaisePropertyChanged(() => TravelRange);
            }
        }

        public bool ShowTravelRange
        {
            get
            {
                return _showTravelRange;
            }

            set
            {
                _showTravelRange = value;
                RaisePropertyChanged(() => ShowTravelRange);
                // Each assignment, even to the current value, notifies and calls UpdateUI.
                UpdateUI();
            }
        }

        private void UpdateUI()
        {
            // The callback needs a travel value, so nothing is reported until GetSettings has
            // created the editor.
            if (_travelRange != null)
            {
                _updateUI?.Invoke(_showTravelRange, _travelRange.Value);
            }
        }
    }
}
