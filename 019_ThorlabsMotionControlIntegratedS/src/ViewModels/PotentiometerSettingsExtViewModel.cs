/*
 * Edits the potentiometer velocity of a motor's settings through a scaled up-down control, on top
 * of the shared motor settings handled by the base view model. GetSettings builds the velocity
 * control from the loaded potentiometer section. The units manager's UnitsUpdated event keeps the
 * control's factor and units current, and PutSettings writes the edited value back. GetSettings
 * must run before PutSettings, because PutSettings reads the control that GetSettings creates.
 */
using System;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.OptionalParameters;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;
using Thorlabs.MotionControl.IntegratedStepperMotorsCLI;
using Thorlabs.MotionControl.IntegratedStepperMotorsUI.Model;

namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI.ViewModels
{
    public class PotentiometerSettingsExtViewModel : MotorSettingsBaseViewModel
    {
        private MMScaledDecimalUpDownViewModel _velocityViewModel;

        public PotentiometerSettingsExtViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1)
            : base(unitsManager, owner, column, false)
        {
            // The subscription lasts as long as this view model. Any update that arrives before
            // GetSettings has built the control is ignored by the handler.
            unitsManager.UnitsUpdated += UnitsManagerUnitsUpdated;
        }

        private void UnitsManagerUnitsUpdated(object sender, SettingsUnitsManager.UnitsUpdatedArgs e)
        {
            if (VelocityViewModel == null)
                return;

            // UpdateType is a flag set, so a single update that carries both Factor and Units
            // applies both changes.
            if ((e.UpdateType & SettingsUnitsManager.UnitsUpdatedArgs.UpdateTypes.Factor) != 0)
                VelocityViewModel.SetFactor(e.Factor);

            if ((e.UpdateType & SettingsUnitsManager.UnitsUpdatedArgs.UpdateTypes.Units) != 0)
            {
                VelocityViewModel.SetUnits(UnitsManager.DeviceUnits.DisplayUnits(MotorSettingsBaseViewModel.UnitTypes.VelocityPosition));
            }
        }

        public override void GetSettings(GenericMotorCLI.Settings.IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // IsValid stays false if the method returns early on missing sections, and only
            // becomes true at the end. deviceSettings itself must not be null, because its
            // properties are read before any check.
            IsValid = false;

            var control = deviceSettings.Control;
            var physical = deviceSettings.Physical;
            if (physical == null || control == null)
            {
                MessageBox.Show("Settings not available", "Error");
                return;
            }


            base.GetSettings(deviceSettings, settingsLoadType);

            var potDeviceSetting = deviceSettings as GenericMotorCLI.Settings.IPotentiometerDeviceSettings;
           
            // Settings without the potentiometer interface raise an exception, and by then the
            // base class has already read them.
            if (!(deviceSettings is GenericMotorCLI.Settings.IPotentiometerDeviceSettings))
                throw new Exception("Not correct settings");

            var potentiometerSettings = potDeviceSetting.Potentiometer;

            if ( potentiometerSettings != null)
            {
                // The control starts at the first VelocityUnit entry and is bounded from 0 to the
                // physical maximum velocity. It is shown in the velocity display units.
                VelocityViewModel = new MMScaledDecimalUpDownViewModel(_owner,
                                                                       potentiometerSettings.VelocityUnit[0],
                                                                       0,
                                                                       physical.MaxVelUnit,
                                                                       UnitsManager.DeviceUnits.DisplayUnits(
                                                                           MotorSettingsBaseViewModel.UnitTypes.
                                                                               VelocityPosition));

                // Applies the units manager's current factor to the new control. The handler
                // covers any factor changes after this point.
                VelocityViewModel.SetFactor(UnitsManager.Factor); ;

                // Without a potentiometer section, VelocityViewModel keeps whatever an earlier
                // call built and ActiveSettings is left as it was. IsValid still becomes true in
                // that case.
                ActiveSettings = potentiometerSettings.IsActiveSettings(settingsLoadType);
            }

            IsValid = true;
        }

        public override void PutSettings(GenericMotorCLI.Settings.IMotorDeviceSettings deviceSettings)
        {
            var potDeviceSetting = deviceSettings as GenericMotorCLI.Settings.IPotentiometerDeviceSettings;  
           
            if (!(deviceSettings is GenericMotorCLI.Settings.IPotentiometerDeviceSettings))
                throw new Exception("Not correct settings");

            var potentiometerSettings = potDeviceSetting.Potentiometer;

            if (potentiometerSettings !=null)
            {
                //Just update first value
                potentiometerSettings.Positions[0] = 128;

                // ValueMM is written back into the first velocity entry. Only index 0 of Positions
                // and of VelocityUnit is changed.
                potentiometerSettings.VelocityUnit[0] = _velocityViewModel.ValueMM;
            }
        }


        public MMScaledDecimalUpDownViewModel VelocityViewModel
        {
            get { return _velocityViewModel; }
            set
            {
                _velocityViewModel = value;
                RaisePropertyChanged(() => VelocityViewModel);
            }
        }
    }
}
