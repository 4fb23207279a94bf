/*
 * Edits the potentiometer velocity for a KCube stepper as a single scaled up/down control. The
 * constructor subscribes to unit updates, but the handler does nothing until GetSettings has
 * created VelocityViewModel. GetSettings builds that control from the first potentiometer velocity
 * entry, bounded by the physical maximum velocity. PutSettings writes the edited value back.
 * GetSettings must therefore run before PutSettings, because PutSettings reads the backing field
 * directly.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.KCube.StepperMotorUI.ViewModels
{
    public class PotentiometerSettingsExtViewModel : MotorSettingsBaseViewModel
    {
        // Variables
        private MMScaledDecimalUpDownViewModel _velocityViewModel;

        public PotentiometerSettingsExtViewModel(SettingsUnitsManager unitsManager,
            IEditableSource owner, int column = 1) : base(unitsManager, owner, column, false)
        {
            // The subscription is made once per instance. Events that arrive before GetSettings
            // are ignored by the null check in the handler.
            unitsManager.UnitsUpdated += UnitsManagerUnitsUpdated;
        }

        #region UI and Update Events
        private void UnitsManagerUnitsUpdated(object sender, SettingsUnitsManager.UnitsUpdatedArgs e)
        {
            if (VelocityViewModel == null)
                return;
            // The two flags are checked independently, so an update carrying both Factor and Units
            // rescales the control and relabels it.
            if (e.UpdateType.HasFlag(SettingsUnitsManager.UnitsUpdatedArgs.UpdateTypes.Factor))
                VelocityViewModel.SetFactor(e.Factor);
            if (e.UpdateType.HasFlag(SettingsUnitsManager.UnitsUpdatedArgs.UpdateTypes.Units))
                VelocityViewModel.SetUnits(UnitsManager.DeviceUnits.DisplayUnits(1));

        }

        public override void GetSettings(IMotorDeviceSettings deviceSettings,
            DeviceManagerCLI.DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // Cleared up front, so the early return for missing sections leaves the view model
            // marked invalid.
            IsValid = false;

            var controlSettings = deviceSettings.Control;
            var physicalSettings = deviceSettings.Physical;
            // When either section is missing, the user sees a message box and the base GetSettings
            // is skipped.
            if (physicalSettings == null || controlSettings == null)
            {
                MessageBox.Show("Settings not available", "Error");
                return;
            }

            base.GetSettings(deviceSettings, settingsLoadType);

            // This type check comes after the base GetSettings, so the base has already read the
            // settings by the time a wrong type throws.
            if (!(deviceSettings is IPotentiometerDeviceSettings))
            {
                throw new Exception("Not correct settings");
            }

            var settings = deviceSettings as IPotentiometerDeviceSettings;
            var jogger = settings.Potentiometer;
            // If Potentiometer is null, VelocityViewModel and ActiveSettings keep their previous
            // values, yet IsValid still becomes true.
            if (jogger != null)
            {
                // The starting value is VelocityUnit[0] and the range runs from 0.000 up to
                // physicalSettings.MaxVelUnit. The display units match those the update handler
                // applies.
                VelocityViewModel = new MMScaledDecimalUpDownViewModel(_owner,
                    jogger.VelocityUnit[0],0.000m,
                    physicalSettings.MaxVelUnit,
                    UnitsManager.DeviceUnits.DisplayUnits(1),
                    "");
                // The current factor is applied immediately, because the handler only reacts to
                // later changes.
                VelocityViewModel.SetFactor(UnitsManager.Factor);
                ActiveSettings = jogger.IsActiveSettings(settingsLoadType);
            }

            IsValid = true;
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            IPotentiometerDeviceSettings settings = deviceSettings as IPotentiometerDeviceSettings;
            if (!(deviceSettings is IPotentiometerDeviceSettings))
            {
                // Settings that do not implement IPotentiometerDeviceSettings are rejected before
                // anything is written.
                throw new Exception("Not correct settings");
            }

            PotentiometerSettings potentiometerSettings = settings.Potentiometer;
            if (potentiometerSettings != null)
            {
                // Positions[0] is always written as 128, whatever value was read in.
                potentiometerSettings.Positions[0] = 128;
                potentiometerSettings.VelocityUnit[0] = _velocityViewModel.ValueMM;
            }
        }

        public MMScaledDecimalUpDownViewModel VelocityViewModel
        {
            get
            {
                return _velocityViewModel;
            }
            set
            {
                _velocityViewModel = value;
                // Replacing the model raises PropertyChanged, so bound views switch to the new
                // control.
                RaisePropertyChanged(() => VelocityViewModel);
            }
        }


        #endregion

    }
}
