namespace Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels
{
    using System.Collections.Generic;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericNanoTrakCLI;
    using Thorlabs.MotionControl.GenericNanoTrakCLI.KCube;
    using Thorlabs.MotionControl.GenericNanoTrakCLI.Settings;
    using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
    using Thorlabs.MotionControl.Tools.Common;

    /// <summary>
    /// The KCubeMMISettings view model.
    /// </summary>
    /// <seealso cref="NanoTrakSettingsViewModel" />
    public class KCubeMMISettingsViewModel : NanoTrakSettingsViewModel
    {
        #region Private Fields

        /// <summary>
        /// The display intensity
        /// </summary>
        private IntegerUpDownViewModel _displayIntensity;

        /// <summary>
        /// The wheel adjust rate
        /// </summary>
        private KCubeMMISettings.WheelAdjustRates _wheelAdjustRate;

        /// <summary>
        /// The wheel adjust rates
        /// </summary>
        private Dictionary<KCubeMMISettings.WheelAdjustRates, string> _wheelAdjustRates;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="KCubeMMISettingsViewModel"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public KCubeMMISettingsViewModel(IEditableSource owner) 
            : base(owner, false)
        {
            // Every wheel adjust rate is listed, with its descriptive text.
            WheelAdjustRates = EnumAttribute.EnumDescriptions<KCubeMMISettings.WheelAdjustRates>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets Settings values to be displayed.
        /// </summary>
        /// <param name="deviceSettings">The abstracted device settings.</param>
        /// <param name="settingsLoadOption">The settings load option.</param>
        public override void GetSettings(INanoTrakDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            // Only K-Cube device settings carry MMI settings; any other settings type leaves the
            // page invalid and unchanged.
            var settings = deviceSettings as IKCubeNanoTrakDeviceSettings;
            if (settings != null)
            {
                // MMISettings is used without a null check.
                var mmiSettings = settings.MMISettings;
                _updateOwner = false;

                // Display intensity is a percentage from 0 to 100 in steps of 1.
                DisplayIntensity = new IntegerUpDownViewModel(_owner, mmiSettings.DisplayIntensity, 0, 100, 1, "%", string.Empty);
                // An unrecognised stored wheel rate is shown as HighSpeed.
                WheelAdjustRate = mmiSettings.WheelAdjustRate.ValidateValue(KCubeMMISettings.WheelAdjustRates.HighSpeed);

                _updateOwner = true;

                // Updates whether it's using default or machine settings.
                ActiveSettings = mmiSettings.IsActiveSettings(settingsLoadOption);

                IsValid = true;
            }
            
        }

        /// <summary>
        /// Applies any settings changes to the underlying device.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        public override void PutSettings(INanoTrakDeviceSettings deviceSettings)
        {
            var settings = deviceSettings as IKCubeNanoTrakDeviceSettings;

            if (settings != null)
            {
                var mmiSettings = settings.MMISettings;

                // DisplayIntensity exists only after a successful GetSettings, so calling this
                // first would dereference null.
                mmiSettings.WheelAdjustRate = WheelAdjustRate;
                mmiSettings.DisplayIntensity = DisplayIntensity.Value;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the display intensity.
        /// </summary>
        /// <value>
        /// The display intensity.
        /// </value>
        public IntegerUpDownViewModel DisplayIntensity
        {
            get { return _displayIntensity; }
            set { _displayIntensity = value; RaisePropertyChanged(() => DisplayIntensity); }
        }

        /// <summary>
        /// Gets or sets the wheel adjust rates.
        /// </summary>
        public Dictionary<KCubeMMISettings.WheelAdjustRates, string> WheelAdjustRates
        {
            get { return _wheelAdjustRates; }
            set { _wheelAdjustRates = value; RaisePropertyChanged(() => WheelAdjustRates); }
        }

        /// <summary>
        /// Gets or sets the wheel adjust rate.
        /// </summary>
        /// <value>
        /// The wheel adjust rate.
        /// </value>
        public KCubeMMISettings.WheelAdjustRates WheelAdjustRate
        {
            get { return _wheelAdjustRate; }
            set { _wheelAdjustRate = value; RaisePropertyChanged(() => WheelAdjustRate); MarkAsModified(); }
        }

        #endregion
    }
}
