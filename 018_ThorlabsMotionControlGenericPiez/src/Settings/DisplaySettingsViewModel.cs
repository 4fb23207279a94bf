using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;

namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    /// <summary>
    /// Class DisplaySettingsViewModel.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <seealso cref="Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings.PiezoSettingsBaseViewModel&lt;T&gt;" />
    public abstract class DisplaySettingsViewModel<T> : PiezoSettingsBaseViewModel<T> where T : ICommonPiezoDeviceSettings
    {
        #region Fields

        private IntegerUpDownViewModel _displayIntensityViewModel;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplaySettingsViewModel{T}" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        protected DisplaySettingsViewModel(IEditableSource owner) : base(owner)
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets or sets the display intensity viewmodel.
        /// </summary>
        /// <value>The display intensity viewmodel.</value>
        public IntegerUpDownViewModel DisplayIntensityViewModel
        {
            get { return _displayIntensityViewModel; }
            // Replacing the intensity view model only raises a change notification and does not
            // call MarkAsModified.
            set
            {
                _displayIntensityViewModel = value;
                RaisePropertyChanged(() => DisplayIntensityViewModel);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Loads the display intensity (0 to 100); without a display section the page stays invalid.
        /// </summary>
        public override void GetSettings(T deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            DisplaySettings display = deviceSettings.Display;
            if (display != null)
            {
                _updateOwner = false;
                DisplayIntensityViewModel = new IntegerUpDownViewModel(_owner, display.DisplayIntensity, 0, 100, 1);
                _updateOwner = true;
                IsValid = true;
            }
        }

        public override void PutSettings(T deviceSettings)
        {
            DisplaySettings display = deviceSettings.Display;
            if (display != null)
            {
                display.DisplayIntensity = _displayIntensityViewModel.Value;
            }
        }

        #endregion Methods
    }
}
