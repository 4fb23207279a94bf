/*
 * Holds the NanoTrak settings dialog and sends the base collection's hooks (DataContext,
 * PutSettings, GetSettings and EnableRestrictedSettings) to one ConfigSettingsViewModel. The
 * constructor creates that view model, runs Initialize, looks up the settings in use, and then
 * initializes the config view model with them. Looking up the settings may switch
 * ShowCurrentSettings to true when no stored settings exist, so that flag is passed on only after
 * the lookup.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI.KCube;
using Thorlabs.MotionControl.KCube.NanoTrakCLI;
using Thorlabs.MotionControl.KCube.NanoTrakUI.Model;

namespace Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels
{
    /// <summary>
    /// The settings dialog's collection: the owner of the K-Cube NanoTrak's settings pages.
    /// </summary>
    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        private readonly ConfigSettingsViewModel _configSettingsViewModel;

        public SettingsViewModel(NanoTrakConfiguration settings, IXYScanner scanner, Version version)
            : base(settings, false, true, null)
        {
            _configSettingsViewModel = new ConfigSettingsViewModel(scanner, version);
            Initialize();

            ThorlabsNanoTrakSettings localSettings = GetSettingsInUse();
            // CurrentSettingsModified is true only when InternalVersion is above zero; for
            // example, 0 leaves it false.
            CurrentSettingsModified = localSettings.InternalVersion > 0;
            // ShowCurrentSettings is read after GetSettingsInUse, so it includes any switch made
            // by that lookup.
            _configSettingsViewModel.Initialize(this, localSettings, ShowCurrentSettings, settings.WorkingSettingsLoadOption);
        }

        public ConfigSettingsViewModel ConfigSettingsViewModel
        {
            get { return _configSettingsViewModel; }
        }

        public override object DataContext
        {
            get { return _configSettingsViewModel; }
        }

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
            // The as cast passes null on for settings that do not implement
            // INanoTrakDeviceSettings.
            _configSettingsViewModel.PutSettings(deviceSettings as INanoTrakDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // This needs the K-Cube interface; other settings types arrive as null.
            _configSettingsViewModel.GetSettings(deviceSettings as IKCubeNanoTrakDeviceSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            // This is the same lookup as in the constructor, so it can also switch
            // ShowCurrentSettings.
            return GetSettingsInUse();
        }

        /// <summary>
        /// The stored settings chosen for the device, or the device's current settings.
        /// </summary>
        private ThorlabsNanoTrakSettings GetSettingsInUse()
        {
            // Stored settings are tried first, keyed by actuator name, serial number and device
            // type.
            if (!ShowCurrentSettings)
            {
                ThorlabsNanoTrakSettings settings = ThorlabsNanoTrakSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (settings != null)
                {
                    return settings;
                }
                // When no stored settings are found, the flag is switched so that later reads go
                // straight to the device's current settings.
                ShowCurrentSettings = true;
            }
            return ThorlabsNanoTrakSettings.GetSettings(Settings);
        }
    }
}
