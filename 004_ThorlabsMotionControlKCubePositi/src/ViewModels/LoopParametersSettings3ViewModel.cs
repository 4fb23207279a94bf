/*
 * Edits the notch filter part of a position aligner's feedback loop settings. GetSettings loads
 * the centre frequency and Q into two up/down editors and loads the enable flag into a bool.
 * PutSettings copies all three back into the same FeedbackLoop section and stamps a DataVersion on
 * a section that has none.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    public class LoopParametersSettings3ViewModel : PositionAlignerSettingsViewModel
    {
        /// <summary>
        /// ShowSettings keeps the caller's flag while the base always receives false, and
        /// PutSettings uses it to pick the DataVersion of a section still at 0.
        /// </summary>
        public LoopParametersSettings3ViewModel(IEditableSource owner, bool showSettings) : base(owner, false)
        {
            ShowSettings = showSettings;
        }

        public override void GetSettings(IPositionAlignerDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // If FeedbackLoop is null, the method ends with IsValid false and both editors left as
            // they were, which is null on a first load.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);
            var settings = deviceSettings.FeedbackLoop;
            if (settings != null)
            {
                _updateOwner = false;
                // The frequency editor gets 0, 10000 and 1 with the Hz label, while the Q editor
                // below gets 0, 100 and 1 with no label.
                NotchFilterCenterFrequencyViewModel = new DoubleUpDownViewModel(_owner, settings.NotchFilterCenterFrequency, 0, 10000, 1, "Hz", "");
                NotchFilterQViewModel = new DoubleUpDownViewModel(_owner, settings.NotchFilterQ, 0, 100, 1, "", "");
                NotchFilterEnable = settings.NotchFilterEnable;
                // The flag is restored before ActiveSettings is read from the section for the
                // given load option.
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
                // Only a version of 0 is stamped: ShowSettings true gives 2 and false gives 1, so
                // a section already at 1 stays at 1 even when ShowSettings is true.
                if(settings.DataVersion == 0)
                {
                    settings.DataVersion = ShowSettings ? 2 : 1;
                }
                // Both editors must already exist, so this depends on an earlier GetSettings that
                // found a FeedbackLoop section.
                settings.NotchFilterCenterFrequency = _notchFilterCenterFrequencyViewModel.Value;
                settings.NotchFilterQ = _notchFilterQViewModel.Value;
                settings.NotchFilterEnable = _notchFilterEnable;
            }
        }

        public DoubleUpDownViewModel NotchFilterCenterFrequencyViewModel
        {
            get { return _notchFilterCenterFrequencyViewModel; }
            set
            {
                _notchFilterCenterFrequencyViewModel = value;
                RaisePropertyChanged(() => NotchFilterCenterFrequencyViewModel);
            }
        }

        public DoubleUpDownViewModel NotchFilterQViewModel
        {
            get { return _notchFilterQViewModel; }
            set
            {
                _notchFilterQViewModel = value;
                RaisePropertyChanged(() => NotchFilterQViewModel);
            }
        }

        public bool NotchFilterEnable
        {
            get { return _notchFilterEnable; }
            set
            {
                _notchFilterEnable = value;
                RaisePropertyChanged(() => NotchFilterEnable);
                // Unlike the two editor properties, assigning the enable flag marks the section
                // modified, and this also happens during loading.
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

        private DoubleUpDownViewModel _notchFilterCenterFrequencyViewModel;
        private DoubleUpDownViewModel _notchFilterQViewModel;
        private bool _notchFilterEnable;
        private bool _showSettings;

        #endregion
    }
}
