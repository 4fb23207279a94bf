using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
using Thorlabs.MotionControl.KCube.LaserDiodeUI.Model;
using System.Windows;

namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels
{
    /// <summary>
    /// View Model assistant for the KCube.LaserDiode SettingsView which holds the KCube.LaserDiode configuration settings
    /// 
    /// PublishedApi
    /// 
    /// </summary>
    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        #region Fields

        /// <summary>
        /// The KCube.LaserDiode ConfigSettingsViewModel
        /// </summary>
        private readonly ConfigSettingsViewModel _configSettingsViewModel = new ConfigSettingsViewModel();

        #endregion

        #region Constructors/finalise

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsViewModel(LaserDiodeConfiguration settings, KCubeLaserDiodeModel laserDiodeModel)
            : base(settings)
        {
            // Initialize runs before the settings lookup so the base collection is ready when
            // GetThorlabsLaserSettings reads ShowCurrentSettings and ActuatorName.
            Initialize();

            // get settings - for the moment the user has to select the current settings
            ThorlabsLaserDiodeSettings thorlabsLaserSettings = GetThorlabsLaserSettings();
            // An InternalVersion above zero marks the loaded settings as modified from their base.
            CurrentSettingsModified = thorlabsLaserSettings.InternalVersion > 0;

            // initialise - use common settings but add the KCube.LaserDiode specific configuration
            _configSettingsViewModel.Initialize(this, thorlabsLaserSettings, laserDiodeModel, ShowCurrentSettings, settings.WorkingSettingsLoadOption);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get the KCube.LaserDiode ConfigSettingsViewModel
        /// </summary>
        public ConfigSettingsViewModel ConfigSettingsViewModel { get { return _configSettingsViewModel; } }

        /// <summary>
        /// Gets the data context 
        /// </summary>
        public override object DataContext { get { return _configSettingsViewModel; } }

        #endregion

        #region Methods
        /// <summary>
        /// Gets the device settings factory
        /// </summary>
        /// <returns></returns>
        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new ThorlabsLaserDiodeSettingsFactory();
        }

        /// <summary>
        /// Toggle the editable setting
        /// </summary>
        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        // methods to enable the control to populate or update the items
        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            // A settings object that is not ILaserDiodeDeviceSettings arrives as null here.
            _configSettingsViewModel.PutSettings(deviceSettings as ILaserDiodeDeviceSettings);
        }

        protected override void Reset()
        {
            _configSettingsViewModel.Reset();
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings,DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Same cast as in PutSettings: a settings object of another type reaches the config
            // view model as null.
            ILaserDiodeDeviceSettings laserSettings = deviceSettings as ILaserDiodeDeviceSettings;
            _configSettingsViewModel.GetSettings(laserSettings, currentSettings, settingsLoadOption);
        }

        /// <summary>
        /// Get the active settings
        /// </summary>
        /// <returns></returns>
        protected override IDeviceSettingsBase GetActiveSettings()
        {
            // This can open the selection dialog and switch ShowCurrentSettings to true, because
            // it shares its path with the constructor.
            return GetThorlabsLaserSettings();
        }

        /// <summary>
        /// Get the Kcube.LaserDiode settings
        /// </summary>
        /// <returns></returns>
        private ThorlabsLaserDiodeSettings GetThorlabsLaserSettings()
        {
            // if you are not interested in the current settings but in an alternative
            if (!ShowCurrentSettings)
            {
                //  select new settings
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {   // if they are the same then the settings panel has not changed so get the user to pick a group
                    bool cancel = false;
                    // Loops until the selected settings name differs from the current one or the
                    // user presses Cancel; each pass reopens the settings picker, so the dialog
                    // keeps returning until the user either picks a group or gives up.
                    while (!cancel && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings();

                        // Only nag when the picker closed without a new selection; if a group was
                        // picked the loop ends on its next check.
                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                        {
                            if (MessageBox.Show("Please select Laser Settings before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                                cancel = true;
                        }
                    }
                }

                // if you don't find then fall through to current settings
                ThorlabsLaserDiodeSettings settings = ThorlabsLaserDiodeSettings.GetSettings(ActuatorName, base.Settings.SerialNo, base.Settings.DeviceTypeID);
                // A null result means the chosen group has no settings for this serial number and
                // device type, so the code drops to the current settings below.
                if (settings != null)
                    return settings;

                // we will get here if the user has not selected a group or has selected one which is missing for this device
                // so use the current
                ShowCurrentSettings = true;
            }

            // return the current settings
            return ThorlabsLaserDiodeSettings.GetSettings(Settings);
        }

        #endregion

        
        #region IEditableSource

        /// <summary>
        /// Explicit interface members forward to the base so the config view model can report edits
        /// and busy state without seeing the protected members.
        /// </summary>
        void IEditableSource.MarkAsModified()
        {
            MarkAsModified();
        }

        void IEditableSource.SetBusyState(SettingsBaseViewModel vm, bool state)
        {
            SetBusyState(vm, state);
        }
        #endregion
    }
}
