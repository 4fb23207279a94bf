/*
 * Provides the brushless motor settings page, handing every configuration value to a
 * BrushlessConfigSettingsViewModel, which is also what the view binds to through DataContext. The
 * settings hooks inherited from MotorSettingsViewModel (get, put and enabling restricted fields)
 * all forward to that child view model. Settings come from one of two places: stored settings for
 * the chosen actuator, or the device's current settings when no stored set is found. The
 * constructor builds the child first, then runs Initialize, loads the settings and hands them to
 * the child together with this object as its editable source.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.ModularRackUI.ViewModels
{
    public class BrushlessSettingsViewModel : MotorSettingsViewModel, IEditableActuatorSource, IEditableSource
    {
        private readonly BrushlessConfigSettingsViewModel _configSettingsViewModel;

        public BrushlessSettingsViewModel(IMotorMoveSettings motorMoveSettings, IIndexedPIDTunerContent tunerContent, IResetStageToDefaultsHandler resetStageToDefaultsHandler)
            : base(motorMoveSettings, null)
        {
            _alwaysAllowEnableRestricted = true;
            // The child is created before Initialize because the overrides below dereference
            // _configSettingsViewModel, so any base call that reaches them needs it to exist.
            _configSettingsViewModel = new BrushlessConfigSettingsViewModel(motorMoveSettings.UnitConverter, tunerContent, resetStageToDefaultsHandler);
            Initialize();
            IMotorDeviceSettings deviceSettings = GetMotorDeviceSettings();
            // A settings object whose InternalVersion is above zero counts as already modified;
            // version 0 leaves the flag false.
            CurrentSettingsModified = deviceSettings.InternalVersion > 0;
            // ShowCurrentSettings is read here after GetMotorDeviceSettings, which may have
            // switched it to true when no stored actuator settings were found. The child receives
            // this object as its source and calls back through the explicit interface members
            // further down.
            _configSettingsViewModel.Initialize(this, deviceSettings, ShowCurrentSettings, motorMoveSettings.DeviceConfiguration.WorkingSettingsLoadOption);
        }

        public override object DataContext
        {
            get
            {
                return _configSettingsViewModel;
            }
        }

        /// <summary>
        /// The setter writes the backing field directly instead of calling the base setter. It then
        /// recomputes CanCustomSave and unlocks restricted fields when either the restriction flag
        /// or the access level allows it.
        /// </summary>
        public override bool IsRestrictionRemoved
        {
            get
            {
                return base.IsRestrictionRemoved;
            }
            set
            {
                _isRestrictionRemoved = value;
                RaisePropertyChanged(() => IsRestrictionRemoved);
                CanCustomSave = IsCustomSettings;
                EnableRestrictedSettings(IsRestrictionRemoved || AccessLevels.EnableRestrictedSettings);
            }
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsBrushlessMotorSettings();
        }

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new BrushlessTunedMotorSettingsFactory();
        }

        /// <summary>
        /// The casts use 'as', so a settings object that is not IMotorDeviceSettings reaches the
        /// child as null.
        /// </summary>
        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            _configSettingsViewModel.GetSettings(deviceSettings as IMotorDeviceSettings, currentSettings, settingsLoadOption);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            _configSettingsViewModel.PutSettings(deviceSettings as IMotorDeviceSettings);
        }

        public BrushlessConfigSettingsViewModel ConfigSettingsViewModel
        {
            get
            {
                return _configSettingsViewModel;
            }
        }

        /// <summary>
        /// Virtual hook called from the constructor; an override decides which settings object the
        /// child is initialized with.
        /// </summary>
        protected virtual IMotorDeviceSettings GetMotorDeviceSettings()
        {
            return GetThorlabsBrushlessMotorSettings();
        }

        /// <summary>
        /// When current settings are not shown, the user is asked for an actuator and that
        /// actuator's stored settings are read by name, serial number and device type. If nothing
        /// is found, the code falls back to the device's current settings and sets
        /// ShowCurrentSettings so the rest of the page treats them that way.
        /// </summary>
        private BrushlessTunedMotorSettings GetThorlabsBrushlessMotorSettings()
        {
            if (!ShowCurrentSettings)
            {
                SelectActuator();
                var readSettings = BrushlessTunedMotorSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (readSettings != null)
                {
                    return readSettings;
                }
                ShowCurrentSettings = true;
            }
            return BrushlessTunedMotorSettings.GetSettings(Settings);
        }

        /// <summary>
        /// These explicit interface members only forward to inherited members, so the child view
        /// model can use them through its interfaces.
        /// </summary>
        string IEditableActuatorSource.SerialNumber
        {
            get { return SerialNumber; }
        }

        void IEditableSource.MarkAsModified()
        {
            MarkAsModified();
        }

        void IEditableSource.SetBusyState(SettingsBaseViewModel vm, bool state)
        {
            SetBusyState(vm, state);
        }

        /// <summary>
        /// An actuator name equal to the current-settings name means no actuator has been chosen
        /// yet. The device settings dialog reopens until one is chosen or the user presses Cancel
        /// on the prompt. If DeviceSettingsFactory is null, no dialog is shown.
        /// </summary>
        protected void SelectActuator()
        {
            if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
            {
                bool cancel = false;
                while (!cancel && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    ShowDeviceSettings();
                    if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName() &&
                        MessageBox.Show("Please select an Actuator before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                    {
                        cancel = true;
                    }
                }
            }
        }
    }
}
