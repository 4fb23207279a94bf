/*
 * Binds the laser's power calibration factor to an editable decimal spinner. GetSettings reads
 * WACalibFactor from the PowerCalib section of the device settings into a new
 * DecimalUpDownViewModel, and PutSettings copies the spinner's value back into that section.
 * PutSettings reads the spinner field that GetSettings creates, so GetSettings has to run first.
 */
using System.Linq.Expressions;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserDiodeCLI;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels
{
    public class PowerCalibFactorSettingsViewModel : LaserSettingsViewModel
    {
        #region Fields
        private DecimalUpDownViewModel _powerCalibFactorViewModel;
        #endregion

        #region ctor
        public PowerCalibFactorSettingsViewModel(IEditableSource owner)
            : base(owner, false)
        {
        }
        #endregion

        #region Methods
        public override void GetSettings(ILaserDiodeDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid only becomes true once a PowerCalib section is found, so a missing section
            // leaves this view model marked invalid.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            PowerCalibFactorSettings calibSettings = deviceSettings.PowerCalib;

            if (calibSettings != null)
            {
                // The base-class _updateOwner flag is lowered while the new spinner is built and
                // raised again as soon as it exists.
                _updateOwner = false;

                PowerCalibFactorViewModel = new DecimalUpDownViewModel(_owner, calibSettings.WACalibFactor, 0.00001m, 10000, 1.0m, "", "");

                _updateOwner = true;

                // Whether this section counts as the active settings is decided by the section
                // itself for the load option passed in.
                ActiveSettings = calibSettings.IsActiveSettings(settingsLoadOption);
                
                IsValid = true;
            }
        }

        public override void PutSettings(ILaserDiodeDeviceSettings deviceSettings)
        {
            // A missing PowerCalib section is skipped without writing anything.
            PowerCalibFactorSettings calibSettings = deviceSettings.PowerCalib;

            if (calibSettings != null)
            {
                calibSettings.WACalibFactor = _powerCalibFactorViewModel.Value;
            }
        }
        #endregion

        #region Bindable Properties
        /// <summary>
        /// The setter raises a change notification because GetSettings replaces the whole spinner
        /// object on every load, so the view must rebind to the new instance.
        /// </summary>
        public DecimalUpDownViewModel PowerCalibFactorViewModel
        {
            get
            {
                return _powerCalibFactorViewModel;
            }

            set
            {
                _powerCalibFactorViewModel = value;
                RaisePropertyChanged(() => PowerCalibFactorViewModel);
            }
        }
        #endregion
    }
}
