/*
 * Edits the cube display settings: intensity, display timeout and dim intensity. GetSettings
 * builds spinners from deviceSettings.MMI and listens to intensity changes. Through that listener,
 * UpdateValues keeps the dim level no higher than the smaller of 10 and the intensity, and hides
 * the dim options when the intensity is 0. DisplayDimEnable decides whether a timeout is written.
 * PutSettings writes 0 when that flag is off and fixed values when the intensity is 0.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.SolenoidCLI;

namespace Thorlabs.MotionControl.KCube.SolenoidUI.ViewModels
{
    public class MMISettingsViewModel : KCubeSolenoidSettingsViewModel
    {
        #region Fields
        private IntegerUpDownViewModel _displayIntensity;
        private IntegerUpDownViewModel _displayTimeout;
        private IntegerUpDownViewModel _displayDimIntensity;
        private bool _displayDimEnable;
        private bool _showDimSettings;
        #endregion

        #region Properties

        public MMISettingsViewModel(IEditableSource owner) : base(owner)
        {

        }
        public override void GetSettings(IKCubeSolenoidDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first, so a null argument leaves the section invalid and PutSettings skips
            // it.
            IsValid = false;
            if (deviceSettings == null)
            {
                MessageBox.Show("Settings not available", "Error");
                return;
            }

            var mmiSettings = deviceSettings.MMI;

            // Stays false while the spinners are replaced and DisplayDimEnable is set. That setter
            // calls MarkAsModified.
            _updateOwner = false;

            DisplayIntensity = new IntegerUpDownViewModel(_owner, mmiSettings.DisplayIntensity, 0, 100, 1, "%");
            // The handler is attached before the dim spinner exists; its null check covers any
            // change raised in that window.
            DisplayIntensity.PropertyChanged += DisplayIntensity_PropertyChanged;

            DisplayTimeout = new IntegerUpDownViewModel(_owner, mmiSettings.DisplayTimeout, 1, 480, 1, "min");
            DisplayDimIntensity = new IntegerUpDownViewModel(_owner, mmiSettings.DisplayDimIntensity, 0, 10, 1, "%");
            // Called directly because the handler fires only on later changes. A loaded intensity
            // of 5 with dim 8 becomes max 5 and dim 5.
            UpdateValues();

            // The flag is on when the loaded timeout is positive. That makes the setter's 0-to-10
            // replacement a no-op here.
            DisplayDimEnable = mmiSettings.DisplayTimeout > 0;

            _updateOwner = true;
            ActiveSettings = mmiSettings.IsActiveSettings(settingsLoadOption);
            IsValid = true;
        }

        private void UpdateValues()
        {
            // An intensity of 0 hides the dim options.
            ShowDimSettings = DisplayIntensity.Value > 0;
            if (ShowDimSettings)
            {
                // With intensity 60 the cap is min(10, 60) = 10. With intensity 4 and dim 7, the
                // cap and the dim value both become 4.
                DisplayDimIntensity.MaxValue = Math.Min(10, DisplayIntensity.Value);
                DisplayDimIntensity.Value = Math.Min(DisplayDimIntensity.Value, DisplayDimIntensity.MaxValue);
            }
            else 
            { 
                // With the options hidden, the cap goes back to the full 0–10 range.
                DisplayDimIntensity.MaxValue = 10;
                DisplayDimIntensity.Value = Math.Min(DisplayDimIntensity.Value, 10);
            }
        }

        private void DisplayIntensity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Guards against the window in GetSettings before the dim spinner is built.
            if (DisplayDimIntensity != null && DisplayIntensity != null)
                UpdateValues();
        }

        public override void PutSettings(IKCubeSolenoidDeviceSettings deviceSettings)
        {
            if (deviceSettings != null)
            {
                var mmiSettings = deviceSettings.MMI;

                mmiSettings.DisplayIntensity = DisplayIntensity.Value;
                // At intensity 0 the spinner values are ignored and timeout 10 and dim 2 are
                // written instead.
                if (mmiSettings.DisplayIntensity > 0)
                {
                    // With dimming off, the timeout is written as 0, which GetSettings reads back
                    // as off.
                    mmiSettings.DisplayTimeout = DisplayDimEnable ? DisplayTimeout.Value : 0;
                    mmiSettings.DisplayDimIntensity = DisplayDimIntensity.Value;
                }
                else
                {
                    mmiSettings.DisplayTimeout = 10;
                    mmiSettings.DisplayDimIntensity = 2;
                }
            }
        }
        public IntegerUpDownViewModel DisplayIntensity
        {
            get => _displayIntensity;
            set
            {
                _displayIntensity = value;
                RaisePropertyChanged(() => DisplayIntensity);
            }
        }

        public IntegerUpDownViewModel DisplayTimeout
        {
            get => _displayTimeout;
            set
            {
                _displayTimeout = value;
                RaisePropertyChanged(() => DisplayTimeout);
            }
        }

        public IntegerUpDownViewModel DisplayDimIntensity
        {
            get => _displayDimIntensity;
            set
            {
                _displayDimIntensity = value;
                RaisePropertyChanged(() => DisplayDimIntensity);
            }
        }

        public bool DisplayDimEnable
        {
            get => _displayDimEnable;
            set
            {
                _displayDimEnable = value;
                RaisePropertyChanged(() => DisplayDimEnable);

                // Turning the flag on with a timeout of 0 sets 10. Otherwise PutSettings would
                // write 0 and GetSettings would read dimming as off.
                if (_displayDimEnable && _displayTimeout.Value == 0)
                {
                    DisplayTimeout.Value = 10;
                }


                MarkAsModified();
            }
        }
        public bool ShowDimSettings
        {
            get => _showDimSettings;
            set
            {
                _showDimSettings = value;
                RaisePropertyChanged(() => ShowDimSettings);
            }
        }
        #endregion
    }
}
