/*
 * Settings section that edits the control voltage step size. GetSettings builds a
 * DecimalUpDownViewModel from the device's Control settings, limited to 0.1 to 75.0 in 0.1 steps
 * and labelled in volt units, and PutSettings copies its value back. PutSettings relies on an
 * earlier GetSettings having found Control settings, since it reads the editor built there.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels.Settings
{
    public class ControlSettingsViewModel : PiezoSettingsBaseViewModel<IPiezoDeviceSettings>
    {
        #region Private Data

        private DecimalUpDownViewModel _voltageStepViewModel;
        private readonly bool _showPercentage;
        private readonly bool _showPosition;
        private readonly decimal _maxTravel;
        private string _positionString;

        #endregion

        #region Construction

        public ControlSettingsViewModel(IEditableSource owner, decimal maxTravel)
            : base(owner, false)
        {
            _maxTravel = maxTravel;
            // Exactly one of these flags is true: maxTravel 0 selects percentage, 15 selects
            // position.
            _showPercentage = maxTravel <= 0;
            _showPosition = maxTravel > 0;
            _positionString = DisplayUnits(GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Position);
        }

        #endregion

        #region Load Settings

        public override void GetSettings(IPiezoDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared before loading so the section stays invalid when the device has no Control
            // settings.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            GenericPiezoCLI.Settings.ControlSettings settings = deviceSettings.Control;

            if (settings != null)
            {
                // The base _updateOwner flag is off only while the editor is rebuilt and is
                // restored before the section is marked valid.
                _updateOwner = false;
                VoltageStepViewModel = new DecimalUpDownViewModel(_owner, settings.VoltageStepSize, (decimal)0.1, (decimal)75.0, (decimal)0.1, DisplayUnits(GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Volts));
               
                _updateOwner = true;

                IsValid = true;
                // Whether the section is active depends on the load option passed in.
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
            }
        }
        #endregion

        #region Save Settings

        public override void PutSettings(IPiezoDeviceSettings deviceSettings)
        {
            GenericPiezoCLI.Settings.ControlSettings settings = deviceSettings.Control;
            if (settings != null)
            {
                // With no Control block nothing is written; otherwise the editor's current value
                // replaces the stored step size.
                settings.VoltageStepSize = _voltageStepViewModel.Value;
            }
        }
        #endregion


        #region Public Properties

        public DecimalUpDownViewModel VoltageStepViewModel
        {
            get { return _voltageStepViewModel; }
            set
            {
                _voltageStepViewModel = value;
                RaisePropertyChanged(() => VoltageStepViewModel);
            }
        }

        #endregion

        #region Property Overrides

        /// <summary>
        /// Both return false whatever the constructor flags hold.
        /// </summary>
        public bool ShowPosition { get { return false; } }
        public bool ShowPercentage { get { return false; } }
        #endregion
    }

}
