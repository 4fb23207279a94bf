/*
 * Settings page content for the FeedbackLoop section. GetSettings builds one up-down view model
 * per value from the section, and PutSettings copies their values back. The three gains share one
 * range, with a step of a thousandth of that range. The frequency steps by whole hertz and carries
 * a Hz unit. Each load replaces the four view models rather than updating them, and raises a
 * change for each so that bindings pick up the new instances. A missing section leaves IsValid
 * false and the old view models in place.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.QuadCLI;
using PositionAlignerConverter = Thorlabs.MotionControl.KCube.PositionAlignerCLI.PositionAlignerConverter;

namespace Thorlabs.MotionControl.TCube.QuadUI.ViewModels
{
    /// <summary>
    /// Settings page for the FeedbackLoop section: the PID gains (0 to the position aligner's
    /// MaxGain) and the notch filter centre frequency (0 to 10000 Hz).
    /// </summary>
    public class QuadLoopParametersSettingsViewModel : QuadSettingsViewModel
    {
        private DoubleUpDownViewModel _proportionalGainViewModel;
        private DoubleUpDownViewModel _integralGainViewModel;
        private DoubleUpDownViewModel _derivativeGainViewModel;
        private DoubleUpDownViewModel _notchFilterCenterFrequencyViewModel;

        public QuadLoopParametersSettingsViewModel(IEditableSource owner) : base(owner, false)
        {
        }

        public override void GetSettings(IQuadDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            FeedbackLoopSettings settings = deviceSettings.FeedbackLoop;
            if (settings != null)
            {
                // The step is MaxGain / 1000, so each gain range always has a thousand steps; a
                // MaxGain of 2 would give a step of 0.002.
                double maxGain = PositionAlignerConverter.MaxGain;

                // The view models are built with _owner while _updateOwner is false. The flag is
                // set back before ActiveSettings and IsValid are set.
                _updateOwner = false;
                ProportionalGainViewModel = new DoubleUpDownViewModel(_owner, settings.ProportionalGain, 0, maxGain, maxGain / 1000, "", "");
                IntegralGainViewModel = new DoubleUpDownViewModel(_owner, settings.IntegralGain, 0, maxGain, maxGain / 1000, "", "");
                DerivativeGainViewModel = new DoubleUpDownViewModel(_owner, settings.DerivativeGain, 0, maxGain, maxGain / 1000, "", "");
                NotchFilterCenterFrequencyViewModel = new DoubleUpDownViewModel(_owner, settings.NotchFilterCenterFrequency, 0, 10000, 1, "Hz", "");
                _updateOwner = true;
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(IQuadDeviceSettings deviceSettings)
        {
            FeedbackLoopSettings settings = deviceSettings.FeedbackLoop;
            if (settings != null)
            {
                // The view models exist only after a load that found the section, and that load is
                // also what sets IsValid. ConfigSettingsViewModel calls this only for valid
                // content.
                settings.ProportionalGain = _proportionalGainViewModel.Value;
                settings.IntegralGain = _integralGainViewModel.Value;
                settings.DerivativeGain = _derivativeGainViewModel.Value;
                settings.NotchFilterCenterFrequency = _notchFilterCenterFrequencyViewModel.Value;
            }
        }

        public DoubleUpDownViewModel ProportionalGainViewModel
        {
            get { return _proportionalGainViewModel; }
            set
            {
                // A new instance replaces the whole up-down model, and the change notification
                // moves the binding over to it.
                _proportionalGainViewModel = value;
                RaisePropertyChanged(() => ProportionalGainViewModel);
            }
        }

        public DoubleUpDownViewModel IntegralGainViewModel
        {
            get { return _integralGainViewModel; }
            set
            {
                _integralGainViewModel = value;
                RaisePropertyChanged(() => IntegralGainViewModel);
            }
        }

        public DoubleUpDownViewModel DerivativeGainViewModel
        {
            get { return _derivativeGainViewModel; }
            set
            {
                _derivativeGainViewModel = value;
                RaisePropertyChanged(() => DerivativeGainViewModel);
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
    }
}
