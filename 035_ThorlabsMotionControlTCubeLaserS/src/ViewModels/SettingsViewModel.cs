/*
 * Connects the generic settings collection to laser-source settings by routing every load, store
 * and edit-lock call to one ConfigSettingsViewModel, which is also the view's DataContext. The
 * constructor runs the base setup and Initialize, then fetches the laser settings. It marks the
 * collection modified when those settings have an InternalVersion above zero, and only then
 * initializes the config view model with this instance as its IEditableSource.
 * GetThorlabsLaserSettings chooses between named and current device settings, and may prompt the
 * user before answering.
 */
namespace Thorlabs.MotionControl.TCube.LaserSourceUI.ViewModels
{
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.TCube.LaserSourceCLI;
    using System.Windows;

    /// <summary>
    ///     View model class for the settings view.
    /// </summary>
    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        /// <summary>
        /// Field initializers run before the base constructor, so this instance already exists if
        /// the base calls an override that uses it.
        /// </summary>
        private readonly ConfigSettingsViewModel _configSettingsViewModel = new ConfigSettingsViewModel();

        /// <summary>
        ///     Initializes a new instance of the <see cref="SettingsViewModel"/> class.
        /// </summary>
        public SettingsViewModel(LaserSourceConfiguration settings)
            : base(settings, false, true, null)
        {
            Initialize();

            var laserSettings = GetThorlabsLaserSettings();
            // A positive InternalVersion starts the view in the modified state, while zero leaves
            // it unmodified.
            CurrentSettingsModified = laserSettings.InternalVersion > 0;

            _configSettingsViewModel.Initialize(this, laserSettings, ShowCurrentSettings, settings.WorkingSettingsLoadOption);
        }

        /// <summary>
        /// Gets the config settings view model.
        /// </summary>
        public ConfigSettingsViewModel ConfigSettingsViewModel
        {
            get
            {
                return _configSettingsViewModel;
            }
        }

        /// <summary>
        ///     Gets the data context for the settings view.
        /// </summary>
        public override object DataContext
        {
            get
            {
                return _configSettingsViewModel;
            }
        }

       
        /// <summary>
        ///     Gets relevant DeviceSettingsFactory
        /// </summary>
        /// <returns>
        ///     Relevant DeviceSettingsFactory
        /// </returns>
        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new ThorlabsLaserSourceSettingsFactory();
        }

        /// <summary>
        ///     Allow/disallow editing of restricted settings
        /// </summary>
        /// <param name="enable">Restricted settings cannot be edited if <value>false</value>.</param>
        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        /// <summary>
        ///     Puts the settings.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            _configSettingsViewModel.PutSettings(deviceSettings as ILaserSourceDeviceSettings);
        }

        /// <summary>
        ///     Get settings.
        /// </summary>
        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var laserSettings = deviceSettings as ILaserSourceDeviceSettings;
            _configSettingsViewModel.GetSettings(laserSettings, currentSettings, settingsLoadOption);
        }

        /// <summary>
        ///     Gets the active settings.
        /// </summary>
        /// <returns></returns>
        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsLaserSettings();
        }

        /// <summary>
        /// Gets the thorlabs laser settings.
        /// </summary>
        /// <returns>ThorlabsLaserSourceSettings.</returns>
        private ThorlabsLaserSourceSettings GetThorlabsLaserSettings()
        {
            if (!ShowCurrentSettings)
            {
                // When the selected name equals the current-settings name, the user must pick a
                // named settings set. The device settings view is shown again and again until
                // another name is chosen or the OK/Cancel prompt is cancelled.
                if ((DeviceSettingsFactory != null) && (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName()))
                {
                    var bCancel = false;
                    while (!bCancel && (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName()))
                    {
                        ShowDeviceSettings();
                        if ((ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName()) && (MessageBox.Show("Please select Laser Settings before continuing"
                            , "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel))
                        {
                            bCancel = true;
                        }
                    }
                }

                // Looks up settings by name, serial number and device type. A null result falls
                // through, switches the view to current settings, and so makes later calls skip
                // this branch.
                ThorlabsLaserSourceSettings settings = ThorlabsLaserSourceSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (settings != null)
                {
                    return settings;
                }
                ShowCurrentSettings = true;
            }

            // Also taken when ShowCurrentSettings is already true, so settings come from the
            // configuration object instead of a name.
            return ThorlabsLaserSourceSettings.GetSettings(Settings);
        }

        /// <summary>
        /// These explicit interface members forward to the base methods. Page view models that hold
        /// this object as their IEditableSource can therefore mark the collection modified or busy.
        /// </summary>
        void IEditableSource.MarkAsModified()
        {
            MarkAsModified();
        }

        void IEditableSource.SetBusyState(SettingsBaseViewModel vm, bool state)
        {
            SetBusyState(vm, state);
        }
  
    }
}
