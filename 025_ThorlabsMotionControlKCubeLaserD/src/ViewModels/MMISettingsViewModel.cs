/*
 * Edits the display intensity held in the MMI section of the device settings. GetSettings builds
 * an integer up-down view model from the stored intensity. PutSettings copies that up-down's value
 * back into the MMI section.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels
{
    public class MMISettingsViewModel : LaserSettingsViewModel
    {
        private IntegerUpDownViewModel _displayIntensity;

        public MMISettingsViewModel(IEditableSource owner) : base(owner, false)
        {
        }

        protected string DisplayUnits(int mode)
        {
            return "";
        }

        public override void GetSettings(ILaserDiodeDeviceSettings deviceSettings,
            DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Stays false when the MMI section is missing, because the method then returns before
            // the end.
            IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);
            var settings = deviceSettings.MMI;
            if (settings == null)
            {
                return;
            }

            _updateOwner = false;
            // A fresh up-down replaces the previous one on every load rather than being updated.
            // Bindings pick up the new object through the DisplayIntensity notification.
            DisplayIntensity = new IntegerUpDownViewModel(_owner, settings.DisplayIntensity, 30, 100, 1, "%", "");
            _updateOwner = true;

            ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
            IsValid = true;
        }

        /// <summary>
        /// Requires GetSettings to have built DisplayIntensity first. If it has not, reading Value
        /// throws when the MMI section exists.
        /// </summary>
        public override void PutSettings(ILaserDiodeDeviceSettings deviceSettings)
        {
            var settings = deviceSettings.MMI;
            if (settings == null)
            {
                return;
            }
            settings.DisplayIntensity = DisplayIntensity.Value;
        }
        public IntegerUpDownViewModel DisplayIntensity
        {
            get { return _displayIntensity; }
            set
            {
                _displayIntensity = value;
                RaisePropertyChanged(() => DisplayIntensity);
            }
        }
    }
}
