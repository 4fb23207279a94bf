/*
 * Hosts the laser diode settings page and forwards every load, save, reset and edit-permission
 * call from the base collection to a single ConfigSettingsViewModel. That child view model is also
 * the view's data context. The constructor picks the settings to edit through a private lookup
 * that depends on ShowCurrentSettings and the selected settings name, then hands them to the
 * child. The IEditableSource members forward to the base methods, so the child can mark the page
 * modified or busy.
 */
using System;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserDiodeCLI;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.Model;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels
{
    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        #region Fields
        /// <summary>
        /// Field initializers run before the base constructor, so this child already exists if the
        /// base class calls an override during construction.
        /// </summary>
        private readonly ConfigSettingsViewModel _configSettingsViewModel = new ConfigSettingsViewModel();
        #endregion

        #region Constructor
        public SettingsViewModel(LaserDiodeConfiguration settings, TCubeLaserDiodeModel laserDiodeModel)
            : base(settings)
        {
            Initialize();

            ThorlabsLaserDiodeSettings thorlabsSettings = GetThorlabsLaserSettings();
            // The settings count as already modified when their InternalVersion is above zero.
            CurrentSettingsModified = thorlabsSettings.InternalVersion > 0;

            // Passing this as the owner lets the child reach MarkAsModified and SetBusyState
            // through IEditableSource.
            _configSettingsViewModel.Initialize(this, thorlabsSettings, laserDiodeModel, ShowCurrentSettings, settings.WorkingSettingsLoadOption);
        }
        #endregion

        #region Bindable Properties
        public ConfigSettingsViewModel ConfigSettingsViewModel
        {
            get
            {
                return _configSettingsViewModel;
            }
        }

        /// <summary>
        /// The view binds directly to the child view model rather than to this collection.
        /// </summary>
        public override object DataContext
        {
            get
            {
                return _configSettingsViewModel;
            }
        }
        #endregion

        #region Methods
        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new ThorlabsLaserDiodeSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            // The as cast turns a settings object of another type into null before it reaches the
            // child.
            _configSettingsViewModel.PutSettings(deviceSettings as ILaserDiodeDeviceSettings);
        }

        protected override void Reset()
        {
            _configSettingsViewModel.Reset();
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, Boolean currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            ILaserDiodeDeviceSettings laserDiodeSettings = deviceSettings as ILaserDiodeDeviceSettings;

            _configSettingsViewModel.GetSettings(laserDiodeSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsLaserSettings();
        }

        /// <summary>
        /// When named settings are wanted, this keeps showing the settings picker while the
        /// selected name still equals the current-settings name, until the user picks another name
        /// or cancels the prompt. It then loads the named settings. If none are found, it switches
        /// to current settings and builds them from the configuration.
        /// </summary>
        private ThorlabsLaserDiodeSettings GetThorlabsLaserSettings()
        {
            if (!ShowCurrentSettings)
            {
                if (DeviceSettingsFactory != null)
                {
                    if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        Boolean cancel = false;

                        while (!cancel && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                        {
                            ShowDeviceSettings();

                            if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                            {
                                String caption = "Settings";
                                string message = "Please select Laser Settings before continuing";
                                // Cancel only ends the prompting loop; the named lookup below
                                // still runs with whatever name is selected.
                                if (MessageBox.Show(message, caption, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                                {
                                    cancel = true;
                                }
                            }
                        }
                    }
                }

                ThorlabsLaserDiodeSettings workingSettings = ThorlabsLaserDiodeSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);

                if (workingSettings != null)
                {
                    return workingSettings;
                }

                // The flag stays set, so later lookups skip the named settings and go straight to
                // the configuration.
                ShowCurrentSettings = true;
            }

            return ThorlabsLaserDiodeSettings.GetSettings(Settings);
        }
        #endregion

        #region IEditableSource Members

        /// <summary>
        /// The explicit interface members only forward to the base-class methods of the same names.
        /// </summary>
        void IEditableSource.MarkAsModified()
        {
            MarkAsModified();
        }

        void IEditableSource.SetBusyState(SettingsBaseViewModel vm, Boolean state)
        {
            SetBusyState(vm, state);
        }

        #endregion
    }
}
