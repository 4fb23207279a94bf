using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericMotorUI.ViewModels
{
    /// <summary>
    /// Settings dialog of one motor: the device settings in force and the startup settings of
    /// the chosen actuator.
    /// </summary>
    public abstract class MotorSettingsViewModel : SettingsCollectionViewModel
    {
        protected bool _isRestrictionRemoved;
        protected bool _alwaysAllowEnableRestricted;
        private DeviceSettingsActuatorViewModel _deviceSettingsActuator;
        private bool _showActuatorView;

        protected MotorSettingsViewModel(IMotorMoveSettings motorMoveSettings, string baseSettingsID = null)
            : base(motorMoveSettings.DeviceConfiguration, true, true, baseSettingsID)
        {
            EmbeddedSettingsName = baseSettingsID;
        }

        /// <summary>
        /// Name of the settings the device itself reports, when it has some.
        /// </summary>
        public string EmbeddedSettingsName { get; }

        /// <summary>
        /// The actuator whose settings are shown, refreshed whenever the settings change.
        /// </summary>
        public DeviceSettingsActuatorViewModel DeviceSettingsActuator
        {
            get { return _deviceSettingsActuator; }
            set { _deviceSettingsActuator = value; RaisePropertyChanged(() => DeviceSettingsActuator); }
        }

        /// <summary>
        /// Whether the dialog shows the actuator's name and picture.
        /// </summary>
        public bool ShowActuatorView
        {
            get { return _showActuatorView; }
            set { _showActuatorView = value; RaisePropertyChanged(() => ShowActuatorView); }
        }

        protected override void UpdateSettings()
        {
            base.UpdateSettings();
            DeviceSettingsActuator = new DeviceSettingsActuatorViewModel(DeviceSettingsManager.Instance.SettingsDetails(SettingsNameDisplay));
        }

        /// <summary>
        /// Devices that always allow it may lift the restriction on any settings, not just custom.
        /// </summary>
        public new virtual bool IsRestrictionRemoved
        {
            get { return _isRestrictionRemoved || AccessLevels.EnableRestrictedSettings; }
            set
            {
                _isRestrictionRemoved = value;
                base.IsRestrictionRemoved = value;
                if (_alwaysAllowEnableRestricted)
                {
                    EnableRestrictedSettings(value || AccessLevels.EnableRestrictedSettings);
                }
            }
        }
    }
}
