/*
 * Edits the flipper's transit time, loading it from the device's FilterFlipper settings into an
 * integer up-down model and writing it back as a uint.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.FilterFlipperCLI;

namespace Thorlabs.MotionControl.FilterFlipperUI.ViewModels
{
    public class TransitTimeSettingsViewModel : FilterFlipperSettingsViewModel
    {
        #region Fields
        
        private IntegerUpDownViewModel _transitTime;

        #endregion
        #region Constructor

        public TransitTimeSettingsViewModel(IEditableSource owner) : base(owner) 
        {

        }

        #endregion

        #region Methods

        public override void GetSettings(IFilterFlipperDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid stays false when the device has no FilterFlipper section, which makes
            // ConfigSettingsViewModel skip this control when saving and mark its page tab invalid.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            // get the current settings
            FilterFlipperSettings settings = deviceSettings.FilterFlipper;

            // update value
            if (settings != null)
            {
                _updateOwner = false;
                // A fresh model replaces the old one on each load, built from the stored transit
                // time; the assignment is bracketed by clearing and restoring _updateOwner.
                TransitTime = new IntegerUpDownViewModel(_owner, (int)settings.TransitTime, 300, 2800, 1, "", "");
                _updateOwner = true;
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }
        /// <summary>
        /// Set settings back to system
        /// </summary>
        /// <param name="deviceSettings"></param>
        public override void PutSettings(IFilterFlipperDeviceSettings deviceSettings)
        {
            // get the current settings structure
            FilterFlipperSettings settings = deviceSettings.FilterFlipper;
            if (settings != null)
            {
                // Relies on GetSettings having created _transitTime; the current up-down value is
                // cast back to uint.
                settings.TransitTime = (uint)_transitTime.Value;
            }
        }

        #endregion

        #region Properties

        public IntegerUpDownViewModel TransitTime
        {
            get { return _transitTime; }
            set
            {
                _transitTime = value;
                RaisePropertyChanged(() => TransitTime);
            }
        }

        #endregion

    }
}
