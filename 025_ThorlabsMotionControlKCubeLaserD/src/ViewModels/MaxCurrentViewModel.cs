/*
 * Edits the laser's maximum current directly on the device model rather than through the settings
 * object. GetSettings reads the current limit from the model into an up-down. PutSettings writes
 * it back to the model between two EnableMaxCurrentAdjust calls. The settings object is used only
 * to decide IsValid.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
using Thorlabs.MotionControl.KCube.LaserDiodeUI.Model;
using CLIThorlabsLaserDiodeSettings = Thorlabs.MotionControl.KCube.LaserDiodeCLI.ThorlabsLaserDiodeSettings;

namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels
{
    public class MaxCurrentViewModel : LaserSettingsViewModel
    {
        private readonly KCubeLaserDiodeModel _laserDiodeModel;
        private IntegerUpDownViewModel _maxCurrentViewModel;

        public MaxCurrentViewModel(IEditableSource owner, KCubeLaserDiodeModel laserDiodeModel) : base(owner, false)
        {
            _laserDiodeModel = laserDiodeModel;
        }

        public override void GetSettings(ILaserDiodeDeviceSettings deviceSettings,
            DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var settings = deviceSettings as CLIThorlabsLaserDiodeSettings;
            IsValid = false;
            // Always marked active, whatever settingsLoadOption says.
            ActiveSettings = true;
            base.GetSettings(deviceSettings, settingsLoadOption);
            _updateOwner = false;
            // The starting value comes from the model's GetMaxCurrent, not from deviceSettings.
            MaxCurrent = new IntegerUpDownViewModel(_owner, _laserDiodeModel.GetMaxCurrent(), 15, 230, 1, "mA", "");
            _updateOwner = true;

            // Valid only when the settings are ThorlabsLaserDiodeSettings with IsDefaultSettings
            // set. Any other type, or null, gives false.
            IsValid = (settings != null) && settings.IsDefaultSettings;
        }

        /// <summary>
        /// deviceSettings is ignored here. The value goes straight to the model, between a call
        /// enabling max-current adjustment and one disabling it.
        /// </summary>
        public override void PutSettings(ILaserDiodeDeviceSettings deviceSettings)
        {
            _laserDiodeModel.EnableMaxCurrentAdjust(true, false);
            // The int value is narrowed with an unchecked cast to short, so it must fit within the
            // short range to arrive intact.
            _laserDiodeModel.SetMaxCurrent((short) MaxCurrent.Value);
            _laserDiodeModel.EnableMaxCurrentAdjust(false, false);
        }
        public IntegerUpDownViewModel MaxCurrent
        {
            get { return _maxCurrentViewModel; }
            set
            {
                _maxCurrentViewModel = value;
                RaisePropertyChanged(() => MaxCurrent);
            }
        }
    }
}
