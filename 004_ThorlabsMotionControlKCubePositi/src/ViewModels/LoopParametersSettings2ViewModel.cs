/*
 * Edits the low-pass filter part of a position aligner's feedback loop settings. GetSettings
 * copies the cut-off frequency into an up/down editor and copies the enable flag into a bool.
 * PutSettings writes both back, so an earlier GetSettings must have found the section and built
 * the editor.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    public class LoopParametersSettings2ViewModel : PositionAlignerSettingsViewModel
    {
        /// <summary>
        /// The base always receives false, while the caller's flag is kept in ShowSettings, which
        /// later decides which DataVersion PutSettings stamps.
        /// </summary>
        public LoopParametersSettings2ViewModel(IEditableSource owner, bool showSettings) : base(owner, false)
        {
            ShowSettings = showSettings;
        }

        public override void GetSettings(IPositionAlignerDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid is cleared first and set again only once a FeedbackLoop section is found, so
            // a null section leaves the view model invalid with no editor built.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);
            var settings = deviceSettings.FeedbackLoop;
            if (settings != null)
            {
                // _updateOwner is false only while the device values are copied in, and it is set
                // back before ActiveSettings is worked out.
                _updateOwner = false;
                // The editor is given _owner, the current frequency, the numbers 0, 10000 and 1,
                // and the Hz label.
                LowPassFilterViewModel = new DoubleUpDownViewModel(_owner, settings.LowPassFilterCutOffFrequency, 0, 10000, 1, "Hz", "");
                LowPassFilterEnable = settings.LowPassFilterEnable;
                _updateOwner = true;
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(IPositionAlignerDeviceSettings deviceSettings)
        {
            var settings = deviceSettings.FeedbackLoop;
            if (settings != null)
            {
                // A DataVersion of 0 is replaced with 2 when ShowSettings is true and with 1 when
                // it is false; any other version is left as it is.
                if(settings.DataVersion == 0)
                {
                    settings.DataVersion = ShowSettings ? 2 : 1; 
                }
                // This line reads the editor built in GetSettings, so PutSettings depends on that
                // earlier call having found a FeedbackLoop section.
                settings.LowPassFilterCutOffFrequency = _lowPassFilterViewModel.Value;
                settings.LowPassFilterEnable = _lowPassFilterEnable;
            }
        }

        public DoubleUpDownViewModel LowPassFilterViewModel
        {
            get { return _lowPassFilterViewModel; }
            set
            {
                _lowPassFilterViewModel = value;
                RaisePropertyChanged(() => LowPassFilterViewModel);
            }
        }

        public bool LowPassFilterEnable
        {
            get { return _lowPassFilterEnable; }
            set { _lowPassFilterEnable = value;
                RaisePropertyChanged(() => LowPassFilterEnable);
                // The enable flag marks the section modified on every assignment, including the
                // one made while loading.
                MarkAsModified();
            }
        }

        public bool ShowSettings
        {
            get { return _showSettings; }
            set
            {
                _showSettings = value;
                RaisePropertyChanged(() => ShowSettings);
            }
        }
        #region Fields

        private DoubleUpDownViewModel _lowPassFilterViewModel;
        private bool _lowPassFilterEnable;
        private bool _showSettings;

        #endregion
    }
}
