/*
 * Settings view model for an integrated precision piezo, built on the generic settings collection
 * base. It hands every load, save and edit-permission hook to one ConfigSettingsViewModel, which
 * is also the view's data context. The active settings come from a named actuator configuration
 * or, if none is found, from the device's current settings, and finding them can prompt the user.
 * The config view model receives this instance as its IEditableSource, so it reports changes and
 * busy state back through the base class.
 */
using System.Windows;

using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoCLI;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels.Settings
{
    public class SettingsViewModel : SettingsCollectionViewModel,IEditableSource
    {
        public SettingsViewModel(PiezoConfiguration settings, 
                                         PiezoSettingsOptions options, 
                                         IResetParametersToDefaults resetParametersToDefaultsHandler,
                                         bool isClosedLoop)
            :base(settings,false)
        {
            _configSettingsViewModel = new ConfigSettingsViewModel(options, resetParametersToDefaultsHandler, isClosedLoop);
            Initialize();

            PiezoDeviceSettings ipSettings = GetThorlabsPiezoSettings();
            // A positive InternalVersion on the loaded settings marks them as already modified;
            // zero or less starts them unmodified.
            CurrentSettingsModified = ipSettings.InternalVersion > 0;

            // This runs after GetThorlabsPiezoSettings because that call can switch
            // ShowCurrentSettings to true, and the config view model must see the final value.
            _configSettingsViewModel.Initialize(this,ipSettings,ShowCurrentSettings ,settings.WorkingSettingsLoadOption);
        }

        public ConfigSettingsViewModel ConfigSettingsViewModel
        {
            get { return _configSettingsViewModel; }
        }
        public override object DataContext
        {
            get {  return _configSettingsViewModel; }
        }

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new ThorlabsIntegratedPrecisionPiezoSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {            
            _configSettingsViewModel.PutSettings(deviceSettings as IPiezoDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var piezoSettings = deviceSettings as IPiezoDeviceSettings;
            _configSettingsViewModel.GetSettings(piezoSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsPiezoSettings();
        }

        private ThorlabsIntegratedPrecisionPiezoSettings GetThorlabsPiezoSettings()
        {
            if (!ShowCurrentSettings)
            {
                // check to see if we have generic device manager settings (if we don't - this may just be custom settings)
                if ((DeviceSettingsFactory != null) && (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName()))
                {
                    // While the actuator name still equals the generic current-settings name, the
                    // device settings dialog keeps reopening; the loop ends once the user picks
                    // another configuration or presses Cancel on the reminder.
                    bool cancelled = false;
                    while (!cancelled && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings();
                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                        {
                            if (MessageBox.Show("Please select Piezo Settings before continuing",
                                                "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                                cancelled = true;
                        }
                    }
                }
                var tpSettings = ThorlabsIntegratedPrecisionPiezoSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (tpSettings!=null)
                {
                    return tpSettings;
                }
                // No named settings matched this actuator, serial number and device type, so the
                // code falls back to the device's current settings and records that for later
                // calls.
                ShowCurrentSettings = true;
            }

            return ThorlabsIntegratedPrecisionPiezoSettings.GetSettings(Settings);
        }

        #region IEditableSource

        /// <summary>
        /// Explicit interface members forward to the base class so the config view model, which
        /// holds this object as an IEditableSource, can flag edits and busy state.
        /// </summary>
        void IEditableSource.MarkAsModified()
        {
            MarkAsModified();
        }
        void IEditableSource.SetBusyState(SettingsBaseViewModel vm,bool state)
        {
            SetBusyState(vm,state);
        }

        #endregion

        #region Fields

        private readonly ConfigSettingsViewModel _configSettingsViewModel;
        #endregion

    }
}
