/*
 * Edits the display intensity stored in the display intensity section of a laser source's
 * settings. GetSettings loads the stored value into an integer up-down editor and marks the item
 * valid only when that section is present. PutSettings writes the editor's value back into the
 * same section.
 */
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserSourceCLI;

namespace Thorlabs.MotionControl.TCube.LaserSourceUI.ViewModels
{
    public class DisplayIntensitySettingsViewModel : LaserSettingsViewModel
    {
        #region Constructors

        public DisplayIntensitySettingsViewModel(IEditableSource owner) : base(owner,false)
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns an empty string whatever mode is passed.
        /// </summary>
        protected string DisplayUnits(int mode)
        {
            return "";
        }
        #endregion


        #region SettingsViewModel methods


        public override void GetSettings(ILaserSourceDeviceSettings deviceSettings, DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Reset before loading, so a null display intensity section leaves IsValid false and
            // the item is not written back on save.
            IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);

            var displayIntensitySettings = deviceSettings.DisplayIntensity;

            if (displayIntensitySettings != null)
            {
                _updateOwner = false;

                // The editor is rebuilt on each load from the stored intensity, with _updateOwner
                // cleared only while it is constructed.
                DisplayIntensityViewModel = new IntegerUpDownViewModel(_owner, displayIntensitySettings.DisplayIntensity, 1, 255, 1, "", "");

                _updateOwner = true;

                // The section is cast to its base settings type to ask whether it is the active
                // one for the chosen load option.
                ActiveSettings = ((DeviceManagerCLI.DeviceSettingsSectionBase)displayIntensitySettings).IsActiveSettings(settingsLoadOption);

                IsValid = true;

            }
            
        }

        public override void PutSettings(ILaserSourceDeviceSettings deviceSettings)
        {
            var displayIntensitySettings = deviceSettings.DisplayIntensity;

            if (displayIntensitySettings != null)
            {
                // Assumes the editor exists, which is the case whenever GetSettings marked this
                // item valid.
                displayIntensitySettings.DisplayIntensity = _displayIntensityViewModel.Value;
            }
        }
        #endregion

        #region Public Properties

        public IntegerUpDownViewModel DisplayIntensityViewModel
        {
            get { return _displayIntensityViewModel; }
            set
            {
                _displayIntensityViewModel = value;
                RaisePropertyChanged(() => DisplayIntensityViewModel);
            }
        }

        private IntegerUpDownViewModel _displayIntensityViewModel;
 
        #endregion
    }
}
