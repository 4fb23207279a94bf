/*
 * Edits the maximum pot step rate for one motor channel of an inertial motor device. GetSettings
 * reads the device's pot section and wraps the chosen channel's rate in an integer up-down editor
 * limited to 1–2000 Steps/s in steps of 1. PutSettings writes the editor's value back into the
 * same channel. The editor is created only by GetSettings, so GetSettings must run before
 * PutSettings.
 */
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.InertialMotorCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels
{
    public class PotSettingsViewModel : InertialMotorSettingsViewModel
    {
        #region Fields
        private IntegerUpDownViewModel _maxPotStepRateViewModel;

        /// <summary>
        /// This is fixed at construction and selects which channel's pot settings are read and
        /// written.
        /// </summary>
        private readonly InertialMotorStatus.MotorChannels _channel;

        #endregion Fields

        #region Construction

        public PotSettingsViewModel(IEditableSource owner, InertialMotorStatus.MotorChannels channel) : base(owner)
        {
            _channel = channel;
        }
        #endregion Construction

        #region Methods
        /// <summary>
        /// This returns an empty string for every mode.
        /// </summary>
        protected string DisplayUnits(int mode)
        {
            return "";
        }
        #endregion Methods

        #region SettingsBaseViewModel Overrides

        public override void GetSettings(IInertialMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid stays false when the device has no pot section, because only the non-null
            // branch sets it back to true.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            PotSettings potSettings = deviceSettings.Pot;
            if (potSettings != null)
            {
                // _updateOwner is cleared while the editor is replaced and restored afterwards, so
                // its initial value is not passed to the owner as an edit.
                _updateOwner = false;
                MaxPotStepRateViewModel = new IntegerUpDownViewModel(_owner, potSettings.Channel(_channel).MaxPotStepRate, 1, 2000, 1, "Steps/s", "");
                _updateOwner = true;

                ActiveSettings = potSettings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(IInertialMotorDeviceSettings deviceSettings)
        {
            PotSettings pot = deviceSettings.Pot;

            if (pot != null)
            {
                // This reads the editor created by GetSettings, so it depends on GetSettings
                // having found a pot section.
                pot.Channel(_channel).MaxPotStepRate = _maxPotStepRateViewModel.Value;
            }
        }

        #endregion //SetttingsBaseViewModel Overrides

        #region Public Properties

        public IntegerUpDownViewModel MaxPotStepRateViewModel
        {
            get { return _maxPotStepRateViewModel; }
            set
            {
                _maxPotStepRateViewModel = value;
                RaisePropertyChanged(() => MaxPotStepRateViewModel);
            }
        }
    }
    #endregion Public Properties
}
