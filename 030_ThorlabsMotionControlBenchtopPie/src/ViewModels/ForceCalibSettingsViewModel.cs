using System.Linq.Expressions;

using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.Benchtop.PiezoUI.ViewModels
{
    /// <summary>
    /// Contains the viewmodels for the Force Calibration settings section in the Advanced Settings Dialog.
    /// These Settings derive from SettingsBaseViewModel and bind to its IPiezoDeviceSettings.
    /// </summary>
    public class ForceCalibSettingsViewModel : PiezoSettingsBaseViewModel<IPiezoDeviceSettings>
    {
        #region Fields
        private DecimalUpDownViewModel _forceCalibViewModel;
        bool _forceEnabled;
        bool _display;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ForceCalibSettingsViewModel" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public ForceCalibSettingsViewModel(IEditableSource owner, bool display)
            : base(owner, false)
        {
            _display = display;
        }

        /// <summary>
        /// Gets the settings from the IPiezoDeviceSettings interface
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        public override void GetSettings(IPiezoDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Marked invalid first so the page stays invalid when the settings are not benchtop
            // piezo settings or have no force calibration section.
            IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);

            if (deviceSettings is IBenchtopPiezoDeviceSettings piezoSettings)
            {
                ForceCalibrationSettings settings = piezoSettings.ForceCalibration;
                if (settings != null)
                {
                    // Owner updates are suspended while the controls are filled from the device,
                    // so loading values does not count as a user edit; they are restored straight
                    // after.
                    _updateOwner = false;

                    // The calibration is edited in the range 0.001 to 1000 with a step of 1.0.
                    ForceCalibViewModel = new DecimalUpDownViewModel(_owner, settings.ForceCalib, 0.001m, 1000m, 1.0m, "", "");
                    // The property setter is used here so the change notification reaches the UI.
                    ForceEnabled = settings.ForceEnabled;

                    _updateOwner = true;

                    // Validity follows the display flag given by the constructor, so the page
                    // becomes valid only when that flag is true.
                    IsValid = _display;
                    ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                }
            }
        }

        /// <summary>
        /// Applies the current settings to the force calibration settings.
        /// </summary>
        /// <param name="deviceSettings"></param>
        public override void PutSettings(IPiezoDeviceSettings deviceSettings)
        {
            if (deviceSettings is IBenchtopPiezoDeviceSettings piezoSettings)
            {
                ForceCalibrationSettings settings = piezoSettings.ForceCalibration;
                if (settings != null)
                {
                    // This depends on GetSettings having created the up-down viewmodel first;
                    // before that it is null.
                    settings.ForceCalib = _forceCalibViewModel.Value;
                    settings.ForceEnabled = _forceEnabled;
                }
            }
        }

        /// <summary>
        /// Gets or sets The value of the Force Calibration.
        /// </summary>
        public DecimalUpDownViewModel ForceCalibViewModel
        {
            get
            {
                return _forceCalibViewModel;
            }
            set
            {
                _forceCalibViewModel = value;
                RaisePropertyChanged(() => ForceCalibViewModel);
            }
        }

        public bool ForceEnabled
        {
            get
            {
                return _forceEnabled;
            }
            set
            {
                _forceEnabled = value;
                // Any change, including a value equal to the current one, marks the settings as
                // modified.
                MarkAsModified();
                RaisePropertyChanged(() => ForceEnabled);
            }
        }
    }
}
