/*
 * Links a strain gauge device's force calibration section to a single decimal editor. GetSettings
 * puts the stored ForceCalib value into a new editor and marks the view model valid only if the
 * section exists. PutSettings writes the editor's value back, so GetSettings must have built the
 * editor first.
 */
namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
    using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;

    /// <summary>
    /// Provides view support for setting the Force Calibration
    /// </summary>
    public class ForceCalibSettingsViewModel : PiezoSettingsBaseViewModel<ICommonStrainGaugeDeviceSettings>
    {
        #region Fields

        private DecimalUpDownViewModel _forceCalibViewModel;

        #endregion Fields

        public ForceCalibSettingsViewModel(IEditableSource owner)
            : base(owner)
        {

        }

        /// <summary>
        /// Extracts settings from interface
        /// </summary>
        public override void GetSettings(ICommonStrainGaugeDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid is cleared first, so a null force calibration section, or a failure in the
            // steps below, leaves the view model invalid.
            IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);

            // The cast assumes the strain gauge settings also implement IForceCalibrationSettings;
            // if they do not, InvalidCastException is thrown.
            ForceCalibrationSettings forceCalibration = ((IForceCalibrationSettings)deviceSettings).ForceCalibration;

            if (forceCalibration != null)
            {
                _updateOwner = false;
                // The editor is built from the stored value followed by 0.001, 1000 and 1.0. It is
                // assigned through the property so that a change notification is raised for the
                // new instance.
                ForceCalibViewModel = new DecimalUpDownViewModel(_owner, forceCalibration.ForceCalib, 0.001m,
                    1000m, 1.0m);
                _updateOwner = true;

                ActiveSettings = forceCalibration.IsActiveSettings(settingsLoadOption);

                IsValid = true;
            }
        }

        /// <summary>
        /// Uses viewmodel to set parameter to the interface
        /// </summary>
        public override void PutSettings(ICommonStrainGaugeDeviceSettings deviceSettings)
        {
            ForceCalibrationSettings forceCalibration = ((IForceCalibrationSettings)deviceSettings).ForceCalibration;

            if (forceCalibration != null)
            {
                // This reads the private field, so it throws if no editor was ever built.
                forceCalibration.ForceCalib = _forceCalibViewModel.Value;
            }
        }

        public DecimalUpDownViewModel ForceCalibViewModel
        {
            get { return _forceCalibViewModel; }
            set { _forceCalibViewModel = value; RaisePropertyChanged(() => ForceCalibViewModel); }
        }
    }
}
