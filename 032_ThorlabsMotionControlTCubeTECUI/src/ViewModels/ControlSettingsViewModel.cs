/*
 * Edits the jog step size of the TEC control settings through a decimal up/down editor whose
 * limits and units follow the sensor type. Loading creates the editor with a 0.01–10 range, then
 * narrows it from the sensor type. Later sensor-change events from the shared sensor editor adjust
 * the same editor's limits. Saving copies the editor value back into the device's control
 * settings.
 */
using System.Linq.Expressions;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.TECCLI;
using Thorlabs.MotionControl.Tools.WPF;
using DeviceSettingsSectionBase = Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase;

namespace Thorlabs.MotionControl.TCube.TECUI.ViewModels
{
    public class ControlSettingsViewModel : TECSettingsViewModel
    {
        private DecimalUpDownViewModel _jogStepViewModel;

        public ControlSettingsViewModel(IEditableSource owner, ISensorSettingsChanged sensorSettingsSource) : base(owner)
        {
            sensorSettingsSource.SensorSettingsUpdated += _sensorSettingsSource_SensorSettingsUpdated;
        }

        private void _sensorSettingsSource_SensorSettingsUpdated(object sender, SensorSettingsViewModel.SensorSettingsChangedArgs e)
        {
            UpdateParameters(e.SensorType);
        }

        protected string DisplayUnits(int mode)
        {
            return "";
        }

        private void UpdateParameters(TECLimits.SensorTypes? sensorType)
        {
            // Events that arrive before the first load have no editor to adjust, and a null sensor
            // type leaves the current limits unchanged.
            if (sensorType == null || JogStepViewModel==null) return;

            JogStepViewModel.MaxValue = TECLimits.MaxStepValue(sensorType.Value);
            JogStepViewModel.MinValue = TECLimits.MinStepValue(sensorType.Value);
            JogStepViewModel.Units = TECLimits.Units(sensorType.Value);
        }

        public override void GetSettings(ITECDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid stays false unless the Control section exists, so a missing section keeps
            // this editor out of the save.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);
            SensorSettings sensorSettings = deviceSettings.SensorType;
            ControlSettings settings = deviceSettings.Control;
            if (settings != null)
            {
                // _updateOwner is held false while the editor is built and its limits are set, and
                // it is turned back on afterwards.
                _updateOwner = false;
                
                // The Jog step size can be any value between 0.01 and 10
                JogStepViewModel = new DecimalUpDownViewModel(_owner, settings.JogStep, new decimal(0.01), new decimal(10), new decimal(0.01), "", "");

                // The limits for the sensor type replace the initial 0.01–10 range; a missing
                // sensor section leaves that range in place.
                UpdateParameters(sensorSettings?.SensorType);
                _updateOwner = true;
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(ITECDeviceSettings deviceSettings)
        {
            ControlSettings settings = deviceSettings.Control;
            if (settings != null)
            {
                //Read the internal model data to update the settings in memory
                settings.JogStep = _jogStepViewModel.Value;                
            }
        }

        public DecimalUpDownViewModel JogStepViewModel
        {
            get { return _jogStepViewModel; }
            set
            { 
                _jogStepViewModel = value;
                RaisePropertyChanged(() => JogStepViewModel);
            }
        }
    }
}
