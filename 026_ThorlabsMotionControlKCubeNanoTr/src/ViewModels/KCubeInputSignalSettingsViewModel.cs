namespace Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels
{
    using System.Collections.Generic;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericNanoTrakCLI;
    using Thorlabs.MotionControl.GenericNanoTrakCLI.Settings;
    using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
    using Thorlabs.MotionControl.Tools.Common;

    /// <summary>
    /// The input signal configuration View Model.
    /// </summary>
    /// <seealso cref="NanoTrakSettingsViewModel" />
    public class KCubeInputSignalSettingsViewModel : NanoTrakSettingsViewModel
    {
        #region Fields

        /// <summary>
        /// The odd or even table.
        /// </summary>
        private Dictionary<TIAOddOrEven, string> _oddOrEvenTable;

        /// <summary>
        /// The odd or even.
        /// </summary>
        private TIAOddOrEven _oddOrEven;

        /// <summary>
        /// The lower range limit.
        /// </summary>
        private DoubleUpDownViewModel _lowerChangeRangeLimit;

        /// <summary>
        /// The upper range limit
        /// </summary>
        private DoubleUpDownViewModel _upperChangeRangeLimit;

        /// <summary>
        /// The settle samples.
        /// </summary>
        private IntegerUpDownViewModel _settleSamples;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="KCubeInputSignalSettingsViewModel"/> class.
        /// </summary>
        /// <param name="owner">The owning view model.</param>
        public KCubeInputSignalSettingsViewModel(IEditableSource owner)
            : base(owner, false)
        {
            // Every change-range mode value is offered, with its descriptive text.
            OddOrEvenTable = EnumAttribute.EnumDescriptions<TIAOddOrEven>();
        }

        #endregion

        /// <summary>
        /// Sets Settings values to be displayed.
        /// </summary>
        public override void GetSettings(INanoTrakDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Invalid until the amplifier settings have been loaded; a null InputAmplifier leaves
            // the page invalid.
            IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);

            // No type check is made here, unlike the other pages, so any device settings with an
            // InputAmplifier are accepted.
            var settings = deviceSettings.InputAmplifier;

            if (settings != null)
            {
                // Suppresses owner modification notifications while device values are loaded.
                _updateOwner = false;

                // An out-of-range stored mode falls back to Odd.
                OddOrEven = settings.ChangeRangeMode.ValidateValue(TIAOddOrEven.Odd);

                // Settle samples are limited to 2 to 32; both range change limits are limited to 0
                // to 100 in steps of 1.
                SettleSamples = new IntegerUpDownViewModel(_owner, settings.SettleSamples, 2, 32, 1, string.Empty, string.Empty);
                LowerRangeChangeLimit = new DoubleUpDownViewModel(_owner, settings.LowerRangeChangeLimit, 0, 100, 1, string.Empty, string.Empty);
                UpperRangeChangeLimit = new DoubleUpDownViewModel(_owner, settings.UpperRangeChangeLimit, 0, 100, 1, string.Empty, string.Empty);

                _updateOwner = true;

                // Updates whether it's using default or machine settings.
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);

                IsValid = true;
            }
        }

        /// <summary>
        /// Applies any settings changes to the underlying device.
        /// </summary>
        public override void PutSettings(INanoTrakDeviceSettings deviceSettings)
        {
            // Writes back the values loaded by GetSettings, so GetSettings must have run first or
            // the up-down fields are null.
            var settings = deviceSettings.InputAmplifier;

            if (settings != null)
            {
                settings.ChangeRangeMode = _oddOrEven;
                settings.SettleSamples = _settleSamples.Value;
                settings.LowerRangeChangeLimit = _lowerChangeRangeLimit.Value;
                settings.UpperRangeChangeLimit = _upperChangeRangeLimit.Value;   
            }
        }

        /// <summary>
        /// Gets or sets the odd or even.
        /// </summary>
        /// <value>
        /// The odd or even values.
        /// </value>
        public TIAOddOrEven OddOrEven
        {
            get { return _oddOrEven; }
            set { _oddOrEven = value; RaisePropertyChanged(() => OddOrEven); MarkAsModified(); }
        }

        /// <summary>
        /// Gets or sets the odd or even dictionary.
        /// </summary>
        public Dictionary<TIAOddOrEven, string> OddOrEvenTable
        {
            get { return _oddOrEvenTable; }
            set { _oddOrEvenTable = value; RaisePropertyChanged(() => OddOrEvenTable); }
        }

        /// <summary>
        /// Gets or sets the lower range change limit.
        /// </summary>
        public DoubleUpDownViewModel LowerRangeChangeLimit
        {
            get { return _lowerChangeRangeLimit; }
            // This setter does not call MarkAsModified; replacing the view model is not itself
            // treated as an edit.
            set { _lowerChangeRangeLimit = value; RaisePropertyChanged(() => LowerRangeChangeLimit); }
        }

        /// <summary>
        /// Gets or sets the upper range change limit.
        /// </summary>
        public DoubleUpDownViewModel UpperRangeChangeLimit
        {
            get { return _upperChangeRangeLimit; }
            set { _upperChangeRangeLimit = value; RaisePropertyChanged(() => UpperRangeChangeLimit); }
        }

        /// <summary>
        /// Gets or sets the settle samples.
        /// </summary>
        public IntegerUpDownViewModel SettleSamples
        {
            get { return _settleSamples; }
            set { _settleSamples = value; RaisePropertyChanged(() => SettleSamples); }
        }
    }

}
