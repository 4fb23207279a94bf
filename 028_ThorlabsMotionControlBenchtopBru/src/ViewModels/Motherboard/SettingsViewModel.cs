/*
 * Presents the motherboard settings of a BBD30X controller using the shared settings-collection
 * machinery. Editing is delegated to a `ConfigSettingsViewModel`, which is also the `DataContext`.
 * The base class calls the overrides to enable editing and to read or write settings, and each
 * override casts to the motherboard types and forwards. The constructor must build the config view
 * model, run `Initialize`, resolve the settings, and only then initialize the config view model
 * with them.
 */
using System.Collections.Generic;
using System.Windows;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels.Motherboard
{
    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        #region Fields

        private readonly ConfigSettingsViewModel _configSettingsViewModel;

        #endregion Fields

        #region Constructors

        public SettingsViewModel(BBD30XMotherboardConfiguration settings, Dictionary<int, DevicePhysicalInfoModel> advancedMotorLimits, bool isBBD303Variant)
            : base(settings, false, true, null)
        {
            // Assigned before `Initialize` runs, so any override invoked during it finds the field
            // set.
            _configSettingsViewModel = new ConfigSettingsViewModel(advancedMotorLimits, isBBD303Variant);

            Initialize();

            var config = GetSpecializedSettings();
            // A version above zero marks the current settings as modified: 0 gives false, 1 gives
            // true.
            CurrentSettingsModified = config.InternalVersion > 0;
            // Reads the load option from the settings object passed in.
            _configSettingsViewModel.Initialize(this, config, ShowCurrentSettings, settings.WorkingSettingsLoadOption);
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

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetSpecializedSettings();
        }

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new BBD30XMotherboardSettingsFactory();
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // If the object is not `IBBD30XMotherboardSettings`, the cast passes null on to the
            // config view model.
            var settings = deviceSettings as IBBD30XMotherboardSettings;
            _configSettingsViewModel.GetSettings(settings, currentSettings, settingsLoadOption);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            _configSettingsViewModel.PutSettings(deviceSettings as IBBD30XMotherboardSettings);
        }

        private BBD30XMotherboardSettings GetSpecializedSettings()
        {
            // Resolution runs only when current settings are not shown. If the actuator still
            // carries the current-settings name, the settings dialog is shown repeatedly. After
            // each showing, if the name is unchanged, an OK or Cancel prompt appears: OK shows the
            // dialog again and Cancel stops. Named settings are then looked up by serial number
            // and type. If none are found, the view switches to current settings and falls
            // through.
            if (!ShowCurrentSettings)
            {
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    // prompts user to select settings
                    var selected = false;
                    while (!selected && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings();
                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName() &&
                            MessageBox.Show("Please select Motherboard Settings before continuing", "Settings", MessageBoxButton.OKCancel)
                            == MessageBoxResult.Cancel)
                        {
                            selected = true;
                        }
                    }
                }

                var config = BBD30XMotherboardSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (config != null)
                {
                    return config;
                }
                ShowCurrentSettings = true;
            }

            // Reached when current settings are shown, or when the named lookup returned null.
            return BBD30XMotherboardSettings.GetSettings(Settings);
        }

        #endregion Methods

        #region IEditableSource Members

        /// <summary>
        /// Explicit interface members forward to the inherited methods of the same name.
        /// </summary>
        void IEditableSource.MarkAsModified()
        {
            MarkAsModified();
        }

        void IEditableSource.SetBusyState(SettingsBaseViewModel vm, bool state)
        {
            SetBusyState(vm, state);
        }

        #endregion IEditableSource Members
    }
}
