/*
 * Links a piezo device's feedback loop section to two integer editors, one for the integral index
 * and one for the proportional index. GetSettings reads the section, builds a fresh editor for
 * each index and records whether the section is active for the requested load option. PutSettings
 * copies the editors' values back into the section. PutSettings reads the editor fields directly,
 * so it relies on an earlier GetSettings call that found a non-null feedback loop.
 */
namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;

    /// <summary>
    /// Provides view support for setting the Feedback Loop
    /// </summary>
    public class FeedbackLoopSettingsViewModel : PiezoSettingsBaseViewModel<IPiezoDeviceSettings>
    {
        #region Fields

        /// <summary>
        /// Both editors are replaced, not updated, on every successful GetSettings call; until the
        /// first one they are null.
        /// </summary>
        protected IntegerUpDownViewModel _integralIndexViewModel;
        protected IntegerUpDownViewModel _proportionalIndexViewModel;

        #endregion Fields

        public FeedbackLoopSettingsViewModel(IEditableSource owner)
            : base(owner)
        {

        }

        /// <summary>
        /// Extracts settings from interface
        /// </summary>
        public override void GetSettings(IPiezoDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid is set to true again only at the end of the non-null branch, so a device
            // whose feedback loop section is null leaves this view model invalid.
            IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);

            // This is a direct cast, so settings that do not implement IFeedbackLoopDeviceSettings
            // throw InvalidCastException here rather than being skipped.
            FeedbackLoopSettings feedbackLoop = ((IFeedbackLoopDeviceSettings)deviceSettings).FeedbackLoop;

            if (feedbackLoop != null)
            {
                _updateOwner = false;
                // Both indices are built from their stored values with the same trailing arguments
                // 0, 255 and 1. _updateOwner is false only while the two editors are assigned.
                IntegralIndexViewModel = new IntegerUpDownViewModel(_owner, feedbackLoop.IntegralIndex, 0, 255, 1);
                ProportionalIndexViewModel = new IntegerUpDownViewModel(_owner, feedbackLoop.ProportionalIndex, 0, 255, 1);
                _updateOwner = true;

                ActiveSettings = feedbackLoop.IsActiveSettings(settingsLoadOption);

                IsValid = true;
            }
        }

        /// <summary>
        /// Uses viewmodel to set parameter to the interface
        /// </summary>
        public override void PutSettings(IPiezoDeviceSettings deviceSettings)
        {
            FeedbackLoopSettings feedbackLoop = ((IFeedbackLoopDeviceSettings)deviceSettings).FeedbackLoop;

            if (feedbackLoop != null)
            {
                feedbackLoop.IntegralIndex = _integralIndexViewModel.Value;
                feedbackLoop.ProportionalIndex = _proportionalIndexViewModel.Value;
            }
        }

        public IntegerUpDownViewModel IntegralIndexViewModel
        {
            get { return _integralIndexViewModel; }
            set { _integralIndexViewModel = value; RaisePropertyChanged(() => IntegralIndexViewModel); }
        }
        public IntegerUpDownViewModel ProportionalIndexViewModel
        {
            get { return _proportionalIndexViewModel; }
            set { _proportionalIndexViewModel = value; RaisePropertyChanged(() => ProportionalIndexViewModel); }
        }
    }
}
