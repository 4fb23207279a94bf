using System.Windows;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels.MultiChannel;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels
{
    /// <summary>
    /// SettingsViewModel
    /// </summary>
    public class SettingsViewModel : MotorSettingsViewModel, IEditableActuatorSource, IEditableSource
    {
        #region Fields
        /// <summary>
        /// Each of these fields is set once in the constructor; DataContext returns the config view
        /// model so the view binds to it, not to this class.
        /// </summary>
        private readonly ConfigSettingsViewModel _configSettingsViewModel;
        private readonly BenchtopBrushlessBaseViewModel _displayMotorSettingsViewModel;

        #endregion Fields
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsViewModel"/> class.
        /// </summary>
        /// <param name="motorMoveSettings">The motor move settings.</param>
        /// <param name="tunerContent">Content of the tuner.</param>
        /// <param name="resetStageToDefaultsHandler">The reset stage to defaults handler.</param>
        /// <param name="deviceDisplayViewModel">The device display view model.</param>
        /// <param name="isBBD303Variant">if set to <c>true</c> [is BBD303 variant].</param>
        public SettingsViewModel(IMotorMoveSettings motorMoveSettings, IIndexedPIDTunerContent tunerContent, IResetStageToDefaultsHandler resetStageToDefaultsHandler, BenchtopBrushlessBaseViewModel deviceDisplayViewModel, bool isBBD303Variant) : base(motorMoveSettings)
        {
            // A null display view model means tuned settings are reported as absent rather than
            // dereferenced.
            _configSettingsViewModel = new ConfigSettingsViewModel(motorMoveSettings.UnitConverter, tunerContent, resetStageToDefaultsHandler, deviceDisplayViewModel != null ? deviceDisplayViewModel.MotorModel.HasTunedSettings : false, isBBD303Variant);
            // Initialize runs first so the settings read just below, and the ShowCurrentSettings
            // passed on, are already set.
            Initialize();
            IMotorDeviceSettings motorDeviceSettings = GetMotorDeviceSettings();
            // A settings set with an internal version above zero counts as already modified.
            CurrentSettingsModified = motorDeviceSettings.InternalVersion > 0;
            _configSettingsViewModel.Initialize(this, motorDeviceSettings, ShowCurrentSettings, motorMoveSettings.DeviceConfiguration.WorkingSettingsLoadOption);
            // Assigned last, so DisplayMotorSettingsViewModel is still null while the calls above
            // run.
            _displayMotorSettingsViewModel = deviceDisplayViewModel;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the configuration settings view model.
        /// </summary>
        /// <value>The configuration settings view model.</value>
        public ConfigSettingsViewModel ConfigSettingsViewModel
        {
            get { return _configSettingsViewModel; }
        }

        /// <summary>
        /// Gets the Device Display Transition.
        /// </summary>
        /// <value>The Device Display View Model</value>
        public BenchtopBrushlessBaseViewModel DisplayMotorSettingsViewModel
        {
            get
            {
                return _displayMotorSettingsViewModel;
            }
        }

        /// <summary>
        /// Gets the data context of the view, which is the configuration settings view model.
        /// </summary>
        /// <returns>System.Object.</returns>
        public override object DataContext
        {
            get
            {
                return this._configSettingsViewModel;
            }
        }
        #endregion Properties
        #region Methods

        /// <summary>
        /// Gets the device settings factory.
        /// </summary>
        /// <returns>DeviceSettingsFactory.</returns>
        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new GenericMotorCLI.AdvancedMotor.BrushlessMotorSettingsFactory();
        }

        /// <summary>
        /// Enables the restricted settings.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        /// <summary>
        /// Puts the settings.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            // A settings object that is not IMotorDeviceSettings reaches the config view model as
            // null.
            _configSettingsViewModel.PutSettings(deviceSettings as IMotorDeviceSettings);
        }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        /// <param name="currentSettings">if set to <c>true</c> [current settings].</param>
        /// <param name="settingsLoadOption">The settings load option.</param>
        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IMotorDeviceSettings thorlabsBrushlessMotorSettings = deviceSettings as IMotorDeviceSettings;
            _configSettingsViewModel.GetSettings(thorlabsBrushlessMotorSettings, currentSettings, settingsLoadOption);
        }

        /// <summary>
        /// Gets the active device settings
        /// </summary>
        /// <returns>MotorDeviceSettings.</returns>
        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsBrushlessMotorSettings();
        }

        /// <summary>
        /// Return the Motor device settings
        /// </summary>
        /// <returns>MotorDeviceSettings.</returns>
        protected virtual IMotorDeviceSettings GetMotorDeviceSettings()
        {
            return GetThorlabsBrushlessMotorSettings();
        }

        /// <summary>
        /// Gets the brushless motor settings.
        /// </summary>
        /// <returns>BrushlessMotorSettings.</returns>
        private BrushlessMotorSettings GetThorlabsBrushlessMotorSettings()
        {
            // is current settings need the device to be switched off, otherwise just return the current settings from the device
            if (!ShowCurrentSettings)
            {
                // check it is a real actuator name - if the name is unknown ask the user to select an actuator name from the saved values
                SelectActuator();

                // now we have the actuator name use the settings saved for the actuator
                // instead of the device current settings
                var settings = BrushlessMotorSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                // Null means no saved settings exist for the chosen actuator, so this falls back
                // to showing the device's current settings.
                if (settings != null)
                {
                    return settings;
                }
                // Switching the flag here makes later reads take the device-current path without
                // prompting again.
                ShowCurrentSettings = true;
            }
            return BrushlessMotorSettings.GetSettings(Settings);
        }

        /// <summary>
        /// Selects the actuator.
        /// </summary>
        protected void SelectActuator()
        {
            // only ask while no actuator has been selected
            if (DeviceSettingsFactory == null || ActuatorName != DeviceSettingsManager.Instance.CurrentSettingsName())
                return;
            // Repeats the selection dialog until an actuator other than the current-settings name
            // is picked or the user cancels the prompt.
            bool cancel = false;
            while (!cancel && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
            {
                ShowDeviceSettings();
                // Prompt only if the dialog left the name unchanged; Cancel ends the loop with no
                // actuator chosen.
                if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName() && MessageBox.Show("Please select an Actuator before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                {
                    cancel = true;
                }
            }
        }

        /// <summary>
        /// Explicit implementation exposes the inherited SerialNumber through the interface.
        /// </summary>
        string IEditableActuatorSource.SerialNumber
        {
            get { return SerialNumber; }
        }

        #region IEditableSource

        /// <summary>
        /// Of use to sub viewmodels to notify that the settings need to be saved, or have become unmodified.
        /// </summary>
        void IEditableSource.MarkAsModified()
        {
            MarkAsModified();
        }

        /// <summary>
        /// Sets the busy state of a given viewmodel.
        /// </summary>
        void IEditableSource.SetBusyState(SettingsBaseViewModel vm, bool state)
        {
            SetBusyState(vm, state);
        }

        #endregion 
        #endregion Methods
    }
}
