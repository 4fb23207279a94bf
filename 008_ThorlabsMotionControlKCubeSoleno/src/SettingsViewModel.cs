/*
 * Hosts the settings editor for a KCube solenoid, with ConfigSettingsViewModel as its single page.
 * The constructor finds which settings to show and hands them to that page. The base class then
 * drives loading, saving and locking through the overrides, which forward to the page. The page
 * calls back through IEditableSource to mark the collection modified or busy.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.SolenoidCLI;

namespace Thorlabs.MotionControl.KCube.SolenoidUI.ViewModels
{
    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        #region Constructors

        public SettingsViewModel(SolenoidConfiguration settings)
            : base(settings, false, true, null)
        {
            // The settings lookup on the next lines reads base state such as ActuatorName and
            // ShowCurrentSettings, so this call has to come first.
            Initialize();   // this will set following members.
            
            var kCubeSolenoidMotorSettings = GetThorlabsKCubeSolenoidMotorSettings();
            // An InternalVersion of 0 leaves the flag false, and any positive version sets it.
            CurrentSettingsModified = kCubeSolenoidMotorSettings.InternalVersion > 0; // see if the settings differ from the persisted settings

            // The page gets this object as its IEditableSource owner, so its edits reach
            // MarkAsModified and SetBusyState at the end of this class.
            _configSettingsViewModel.Initialize(this, kCubeSolenoidMotorSettings, ShowCurrentSettings, settings.WorkingSettingsLoadOption);
        }



        #endregion
        #region Settings ViewModels for tabs
        /// <summary>
        /// The single settings page: DataContext, editability, put and get all route to this one
        /// instance.
        /// </summary>
        private readonly ConfigSettingsViewModel _configSettingsViewModel = new ConfigSettingsViewModel();
        public ConfigSettingsViewModel ConfigSettingsViewModel
        {
            get { return _configSettingsViewModel; }
        }
        #endregion
        #region DataContext
        public override object DataContext
        {
            get { return _configSettingsViewModel; }
        }
        #endregion
        #region Virtual Methods implementation  

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new ThorlabsKCubeSolenoidSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            // Locks or unlocks the page's restricted fields by passing the flag straight through.
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            // The as-cast hands the page null when the settings are not solenoid settings.
            _configSettingsViewModel.PutSettings(deviceSettings as IKCubeSolenoidDeviceSettings);
        }


        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var solenoidSettings = deviceSettings as IKCubeSolenoidDeviceSettings;
            _configSettingsViewModel.GetSettings(solenoidSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsKCubeSolenoidMotorSettings();
        }

        /// <summary>
        /// In named mode, it first makes the user move off the generic current-settings name. It
        /// then looks up named settings by actuator name, serial number and device type, and falls
        /// back to current settings when none exist.
        /// </summary>
        private ThorlabsKCubeSolenoidSettings GetThorlabsKCubeSolenoidMotorSettings()
        {

            if (!ShowCurrentSettings)
            {

                // Prompts only when a factory exists and the chosen name is still the
                // current-settings one.
                if ( (DeviceSettingsFactory != null) && (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())) // if this is for current settings, make sure the Solenoid settings has been edited
                {
                    bool cancelled = false;
                    // Shows the device-settings dialog again until a different name is chosen or
                    // Cancel is pressed. After Cancel, the lookup goes ahead with the unchanged
                    // name.
                    while (!cancelled && (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName()))
                    {
                        ShowDeviceSettings();  // show common device settings

                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                        {
                            if (MessageBox.Show("Please select Solenoid Settings before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                                cancelled = true;
                        }
                    }
                }


                var  solenoidSettings = ThorlabsKCubeSolenoidSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (solenoidSettings != null)
                    return solenoidSettings;

                // No named settings were found, so the view switches to current-settings mode, and
                // the final return reads them from Settings.
                ShowCurrentSettings = true;

            }

            return ThorlabsKCubeSolenoidSettings.GetSettings(Settings);
        }

        #endregion
        #region IEditableSource

        /// <summary>
        /// Explicit interface members forward page notifications to the base class handlers of the
        /// same name.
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
