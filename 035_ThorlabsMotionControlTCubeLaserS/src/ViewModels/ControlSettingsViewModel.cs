/*
 * Edits the jog step size held in the control section of a laser source's settings. GetSettings
 * wraps the stored value in a decimal up-down editor bound to the owner and marks the item valid
 * only when that section exists. PutSettings copies the editor's value back into the same section.
 */
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserSourceCLI;

namespace Thorlabs.MotionControl.TCube.LaserSourceUI.ViewModels
{
    public class ControlSettingsViewModel : LaserSettingsViewModel
    {
        #region Constructors

        public ControlSettingsViewModel(IEditableSource owner) : base(owner,false)
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns an empty string for every mode.
        /// </summary>
        protected string DisplayUnits(int mode)
        {
            return "";
        }
        #endregion


        #region SettingsViewModel methods


        public override void GetSettings(ILaserSourceDeviceSettings deviceSettings, DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first, so a missing control section leaves the item invalid and the page
            // code skips it when saving.
            IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);

            var controlSettings = deviceSettings.Control;

            if (controlSettings != null)
            {
                _updateOwner = false;

                // A new editor replaces the old one on every load. _updateOwner is cleared only
                // while the editor is built from the stored value and is set again straight after.
                JogStepViewModel = new DecimalUpDownViewModel(_owner, controlSettings.JogStepSize, 0.01M, 1M, 0.01M, "mW", "");

                _updateOwner = true;

                // The section is cast to its base settings type to ask whether it is the active
                // one for the chosen load option.
                ActiveSettings = ((DeviceManagerCLI.DeviceSettingsSectionBase)controlSettings).IsActiveSettings(settingsLoadOption);

                IsValid = true;
            }
            
        }

        public override void PutSettings(ILaserSourceDeviceSettings deviceSettings)
        {
            var controlSettings = deviceSettings.Control;

            if (controlSettings != null)
            {
                // This relies on GetSettings having created the editor. The page code calls it
                // only for valid items, and valid items always have one.
                controlSettings.JogStepSize = _jogStepViewModel.Value;
            }
        }
        #endregion

        #region Public Properties

        public DecimalUpDownViewModel JogStepViewModel
        {
            get { return _jogStepViewModel; }
            set
            {
                _jogStepViewModel = value;
                RaisePropertyChanged(() => JogStepViewModel);
            }
        }

        private DecimalUpDownViewModel _jogStepViewModel;
 
        #endregion
    }
}
