namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    using DeviceManagerCLI;

    using DeviceManagerUI.ViewModels;

    using Tools.Common;

    using PositionAlignerCLI;

    /// <summary>
    ///  Represents the logic behind the <see cref="LoopParametersSettings1Control"/>. 
    /// </summary>
    public class LoopParametersSettings1ViewModel : PositionAlignerSettingsViewModel
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LoopParametersSettings1ViewModel"/> class.
        /// </summary>
        /// <param name="owner">The Owner.</param>
        public LoopParametersSettings1ViewModel(IEditableSource owner) : base(owner, false)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Uses the data from the <see cref="IPositionAlignerDeviceSettings"/> to update the ViewModel.
        /// </summary>
        /// <param name="deviceSettings">The current device settings.</param>
        /// <param name="settingsLoadOption">The setting load option.</param>
        public override void GetSettings(IPositionAlignerDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // The page stays invalid when the FeedbackLoop section is null.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            FeedbackLoopSettings feedbackloopSettings = deviceSettings.FeedbackLoop;
            if (feedbackloopSettings != null)
            {
                // New view models are created with owner updates off, so loading is not reported
                // as a change.
                _updateOwner = false;
                // Each gain ranges from 0 to MaxGain with a step of one thousandth of MaxGain. For
                // example, a MaxGain of 1 gives steps of 0.001.
                ProportionalGainViewModel = new DoubleUpDownViewModel(_owner, feedbackloopSettings.ProportionalGain, 0,
                    PositionAlignerConverter.MaxGain, PositionAlignerConverter.MaxGain / 1000, "", "");
                IntegralGainViewModel = new DoubleUpDownViewModel(_owner, feedbackloopSettings.IntegralGain, 0,
                    PositionAlignerConverter.MaxGain, PositionAlignerConverter.MaxGain / 1000, "", "");
                DerivativeGainViewModel = new DoubleUpDownViewModel(_owner, feedbackloopSettings.DerivativeGain, 0,
                    PositionAlignerConverter.MaxGain, PositionAlignerConverter.MaxGain / 1000, "", "");

                _updateOwner = true;
                ActiveSettings = feedbackloopSettings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        /// <summary>
        /// Updates the <see cref="IPositionAlignerDeviceSettings"/> from the data in this ViewModel.
        /// </summary>
        /// <param name="deviceSettings">The current device settings.</param>
        public override void PutSettings(IPositionAlignerDeviceSettings deviceSettings)
        {
            FeedbackLoopSettings feedbackloopSettings = deviceSettings.FeedbackLoop;
            if (feedbackloopSettings != null)
            {
                // Assumes GetSettings created the three gain view models first. Otherwise these
                // fields are null.
                feedbackloopSettings.ProportionalGain = _proportionalGainViewModel.Value;
                feedbackloopSettings.IntegralGain = _integralGainViewModel.Value;
                feedbackloopSettings.DerivativeGain = _derivativeGainViewModel.Value;
            }
        }

        #endregion Public Methods

        #region Private Fields

        /// <summary>
        /// The Kp value
        /// </summary>
        private DoubleUpDownViewModel _proportionalGainViewModel;

        /// <summary>
        /// The Ki value
        /// </summary>
        private DoubleUpDownViewModel _integralGainViewModel;

        /// <summary>
        /// The Kd value
        /// </summary>
        private DoubleUpDownViewModel _derivativeGainViewModel;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets or sets the Kp view model.
        /// </summary>
        /// <value>
        /// The Kp view model.
        /// </value>
        public DoubleUpDownViewModel ProportionalGainViewModel
        {
            get
            {
                return _proportionalGainViewModel;
            }
            set
            {
                _proportionalGainViewModel = value;
                RaisePropertyChanged(() => ProportionalGainViewModel);
            }
        }

        /// <summary>
        /// Gets or sets the Ki view model.
        /// </summary>
        /// <value>
        /// The Ki view model.
        /// </value>
        public DoubleUpDownViewModel IntegralGainViewModel
        {
            get
            {
                return _integralGainViewModel;
            }
            set
            {
                _integralGainViewModel = value;
                RaisePropertyChanged(() => IntegralGainViewModel);
            }
        }

        /// <summary>
        /// Gets or sets the Kd view model.
        /// </summary>
        /// <value>
        /// The Kd view model.
        /// </value>
        public DoubleUpDownViewModel DerivativeGainViewModel
        {
            get
            {
                return _derivativeGainViewModel;
            }
            set
            {
                _derivativeGainViewModel = value;
                RaisePropertyChanged(() => DerivativeGainViewModel);
            }
        }

        #endregion Public Properties
    }
}
