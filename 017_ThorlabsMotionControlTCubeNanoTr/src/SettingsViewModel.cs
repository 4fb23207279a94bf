/*
 * Ties the generic settings-collection editor to NanoTrak cube settings by handing all loading,
 * saving and editability to one ConfigSettingsViewModel, which is also exposed as the DataContext.
 * The constructor builds that view model, runs the base Initialize, and picks the settings to
 * show. It then initializes the child with this object as its IEditableSource, so the child's
 * modify and busy calls come back here. GetThorlabsNanoTrackSettings chooses between named
 * settings for the actuator and the device's current settings.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.TCube.NanoTrakCLI;

namespace Thorlabs.MotionControl.TCube.NanoTrakUI.ViewModels
{
    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        #region Fields

        private readonly ConfigSettingsViewModel _configSettingsViewModel;

        #endregion Fields

        #region Constructors

        public SettingsViewModel(NanoTrakConfiguration settings, Version version)
            : base(settings, false, true, null)
        {
            _configSettingsViewModel = new ConfigSettingsViewModel(version);

            Initialize();

            ThorlabsNanoTrakSettings localSettings = GetThorlabsNanoTrackSettings();
            // The settings count as modified when the chosen settings report an InternalVersion
            // above zero; a value of 0 leaves this false.
            CurrentSettingsModified = localSettings.InternalVersion > 0;

            _configSettingsViewModel.Initialize(this, localSettings, ShowCurrentSettings, settings.WorkingSettingsLoadOption);
        }

        #endregion Constructors

        #region Properties

        public ConfigSettingsViewModel ConfigSettingsViewModel
        {
            get { return _configSettingsViewModel; }
        }

        public override object DataContext
        {
            get { return _configSettingsViewModel; }
        }

        #endregion Properties

        #region Methods

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new ThorlabsNanoTrakSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        /// <summary>
        /// The cast result is passed on as is, and it is null when deviceSettings is not
        /// INanoTrakDeviceSettings.
        /// </summary>
        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            _configSettingsViewModel.PutSettings(deviceSettings as INanoTrakDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings,
            DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            INanoTrakDeviceSettings genericSettings = deviceSettings as INanoTrakDeviceSettings;
            _configSettingsViewModel.GetSettings(genericSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsNanoTrackSettings();
        }

        /// <summary>
        /// This branch applies only when named settings are shown. If the actuator name equals the
        /// current-settings name, the loop reopens the device settings dialog until a different
        /// name is chosen or the user cancels the prompt. The prompt appears only if the name is
        /// still unchanged after the dialog. If the lookup returns null, ShowCurrentSettings is
        /// switched on and the code falls through to the device's own settings.
        /// </summary>
        private ThorlabsNanoTrakSettings GetThorlabsNanoTrackSettings()
        {
            if (!ShowCurrentSettings)
            {
                //If invalid active settings -> can't apply tcube settings. Force the user to select a valid settings
                if (DeviceSettingsFactory != null)
                {
                    if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        bool cancelled = false;

                        // Example: the user closes the dialog without a change and presses Cancel.
                        // That sets cancelled, and the loop ends with the name still equal, so the
                        // lookup below still runs with that name.
                        while (!cancelled && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                        { 
                            {
                                ShowDeviceSettings();
                                if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName() && MessageBox.Show("Please select NanoTrak Settings before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                                {
                                    cancelled = true;
                                }
                            }
                        }
                    }
                }

                ThorlabsNanoTrakSettings settings = ThorlabsNanoTrakSettings.GetSettings(ActuatorName,
                    Settings.SerialNo, Settings.DeviceTypeID);

                if (settings != null)
                {
                    return settings;
                }
                ShowCurrentSettings = true;
            }

            return ThorlabsNanoTrakSettings.GetSettings(Settings);
        }

        /// <summary>
        /// These explicit interface members forward to the base-class methods, so the child view
        /// model can reach them.
        /// </summary>
        void IEditableSource.MarkAsModified()
        {
            MarkAsModified();
        }

        void IEditableSource.SetBusyState(SettingsBaseViewModel vm, bool state)
        {
            SetBusyState(vm, state);
        }

        #endregion Methods
    }
}
