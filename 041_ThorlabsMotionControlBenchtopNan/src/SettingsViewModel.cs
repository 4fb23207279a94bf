/*
 * Hosts the benchtop NanoTrak settings editor. It chooses which ThorlabsNanoTrakSettings object to
 * edit and hands loading, saving and edit locking to a single ConfigSettingsViewModel, which is
 * also the DataContext. It acts as that view model's IEditableSource owner, forwarding
 * MarkAsModified and SetBusyState to the base collection. When named settings are wanted but the
 * selected name matches the device manager's current-settings name, it keeps showing the settings
 * chooser until another name is picked or the prompt is cancelled.
 */
namespace Thorlabs.MotionControl.Benchtop.NanoTrakUI.ViewModels
{
    using System.Windows;

    using Thorlabs.MotionControl.Benchtop.NanoTrakCLI;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericNanoTrakCLI;
    using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;

    using Version = Thorlabs.MotionControl.DeviceManagerCLI.Version;

    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        private readonly ConfigSettingsViewModel _configSettingsViewModel;

        public SettingsViewModel(NanoTrakConfiguration settings, Version version, double? fixedFactor)
            : base(settings, false, true, null)
        {
            // Created before Initialize, because all the forwarding overrides below dereference
            // it. CurrentSettingsModified is set from InternalVersion: 1 gives true and 0 gives
            // false. Only after that is this object passed in as the owner.
            _configSettingsViewModel = new ConfigSettingsViewModel(version, fixedFactor);

            Initialize();
            ThorlabsNanoTrakSettings currentSettings = GetThorlabsNanoTrackSettings();
            CurrentSettingsModified = currentSettings.InternalVersion > 0;
            _configSettingsViewModel.Initialize(this, currentSettings, ShowCurrentSettings, settings.WorkingSettingsLoadOption);
        }

        public ConfigSettingsViewModel ConfigSettingsViewModel
        {
            get
            {
                return _configSettingsViewModel;
            }
        }

        public override object DataContext
        {
            get
            {
                return _configSettingsViewModel;
            }
        }

        #region SettingsCollectionViewModel - protected methods

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new ThorlabsNanoTrakSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            _configSettingsViewModel.PutSettings(deviceSettings as INanoTrakDeviceSettings);
        }
        /// <summary>
        /// A deviceSettings object that is not INanoTrakDeviceSettings reaches
        /// ConfigSettingsViewModel as null.
        /// </summary>
        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var settings = deviceSettings as INanoTrakDeviceSettings;
            _configSettingsViewModel.GetSettings(settings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsNanoTrackSettings();
        }

        /// <summary>
        /// When ShowCurrentSettings is false, returns named settings if the lookup by ActuatorName,
        /// serial number and device type succeeds. If that lookup yields null, it sets
        /// ShowCurrentSettings to true and falls back to settings built from Settings.
        /// </summary>
        private ThorlabsNanoTrakSettings GetThorlabsNanoTrackSettings()
        {
            if (!ShowCurrentSettings)
            {
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    bool retry = false;
                    // The loop ends when ShowDeviceSettings leaves a different ActuatorName, or
                    // when the user answers Cancel, which sets retry to true. Answering OK shows
                    // the chooser again.
                    while (!retry && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings();
                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                        {
                            if (MessageBox.Show("Please select NanoTrak Settings before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                            {
                                retry = true;
                            }
                        }
                    }
                }

                ThorlabsNanoTrakSettings settings = ThorlabsNanoTrakSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (settings != null)
                {
                    return settings;
                }
                ShowCurrentSettings = true;
            }
            return ThorlabsNanoTrakSettings.GetSettings(Settings);
        }
        #endregion

        #region IEditableSource - implementation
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
