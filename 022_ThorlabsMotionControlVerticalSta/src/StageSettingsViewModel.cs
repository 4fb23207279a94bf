/*
 * Edits the steps-per-revolution value of the physical settings section. GetSettings loads it into
 * a DecimalUpDownViewModel, and PutSettings writes the edited value back. The view is hidden while
 * uploaded settings are shown, and SetEditable always leaves it read-only.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.VerticalStageUI.ViewModels
{
    public class StageSettingsViewModel : MotorSettingsBaseViewModel
    {
        #region Fields
        private DecimalUpDownViewModel _stepsPerRevViewModel;
        #endregion
        #region Constructors

        public StageSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1)
            : base(unitsManager, owner, column, true)
        {
        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets a value indicating whether to show a view.
        /// </summary>
        /// <value>
        /// <c>true</c> if to show else, <c>false</c>.
        /// </value>
        public override bool DisplaySetting
        {
            // False whenever UploadedSettings is true, so the page disappears for current device
            // settings.
            get
            {
                // hide this viete mode if the user selcts the 'Current Device Settings'
                return !UploadedSettings;
            }
        }

        public DecimalUpDownViewModel StepsPerRevViewModel
        {
            get => _stepsPerRevViewModel;
            // A new editor object is assigned on each load, and the change notice lets the view
            // rebind to it.
            set { _stepsPerRevViewModel = value; RaisePropertyChanged(() => StepsPerRevViewModel); }
        }
        #endregion

        #region Methods
        public override void SetEditable(bool canEdit)
        {
             // The canEdit argument is ignored; the field stays read-only in every mode.
             CanEdit = false;
        }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // IsValid stays false if the physical section is missing, because the method shows an
            // error and returns before the base load runs.
            IsValid = false;

            var settings = deviceSettings as IPhysicalDeviceSettings;
            if (settings == null || settings.ThorlabsMotorPhysical == null)
            {
                MessageBox.Show("Settings not available", "Error");
                return;
            }

            var hardwareSettings = settings.ThorlabsMotorPhysical;
            base.GetSettings(deviceSettings, settingsLoadType);

            _updateOwner = false;
            // The editor is seeded with the loaded StepsPerRev, with 0 and decimal.MaxValue as its
            // numeric limits.
            StepsPerRevViewModel = new DecimalUpDownViewModel(_owner, hardwareSettings.StepsPerRev, 0.0M, decimal.MaxValue, 1.0M, "", "");
            _updateOwner = true;

            IsValid = true;

            // ActiveSettings is computed by the physical section itself for the given load option.
            ActiveSettings = hardwareSettings.IsActiveSettings(settingsLoadType);
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var settings = deviceSettings as IPhysicalDeviceSettings;
            // Nothing is written when the physical section is absent.
            if (settings != null && settings.ThorlabsMotorPhysical != null)
            {
                settings.ThorlabsMotorPhysical.StepsPerRev = StepsPerRevViewModel.Value;
            }
        }
        #endregion
    }
}
