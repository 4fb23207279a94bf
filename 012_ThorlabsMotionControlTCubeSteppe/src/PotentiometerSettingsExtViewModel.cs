/*
 * Edits the potentiometer velocity setting of a motor device through one scaled numeric up-down
 * control. `GetSettings` validates the incoming settings and builds that control from the first
 * velocity entry, bounded from 0 to the physical maximum velocity. `PutSettings` writes the
 * control's value and a fixed position value back into the first entries. A units-manager
 * subscription keeps the control's scale factor and display units current once it exists.
 * `PutSettings` expects `GetSettings` to have run first with potentiometer settings present,
 * because it reads the backing field that `GetSettings` fills.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;
using System.Windows;

namespace Thorlabs.MotionControl.TCube.StepperMotorUI.ViewModels
{
    public class PotentiometerSettingsExtViewModel : MotorSettingsBaseViewModel
    {
        /// <summary>
        /// Stays null until `GetSettings` finds potentiometer settings. A new instance replaces it
        /// on each such load.
        /// </summary>
        private MMScaledDecimalUpDownViewModel _velocityViewModel;


        public PotentiometerSettingsExtViewModel(SettingsUnitsManager unitsManager,
                    IEditableSource owner, int column = 1)
            : base(unitsManager, owner, column)
        {
            // The subscription is made here, before any control exists. The handler therefore
            // ignores unit updates until `GetSettings` has built the control.
            unitsManager.UnitsUpdated += UnitsManagerUnitsUpdated;
        }

        /// <summary>
        /// The update type is a flag set, so one event can apply both a new factor and new display
        /// units, in that order.
        /// </summary>
        private void UnitsManagerUnitsUpdated(object sender, SettingsUnitsManager.UnitsUpdatedArgs e)
        {
            if (VelocityViewModel == null)
            {
                return;
            }
            if (e.UpdateType.HasFlag(SettingsUnitsManager.UnitsUpdatedArgs.UpdateTypes.Factor))
            {
                VelocityViewModel.SetFactor(e.Factor);
            }
            if (e.UpdateType.HasFlag(SettingsUnitsManager.UnitsUpdatedArgs.UpdateTypes.DisplayUnits))
            {
                VelocityViewModel.SetUnits(UnitsManager.DeviceUnits.DisplayUnits());
            }
        }

        /// <summary>
        /// `IsValid` is cleared first and stays false on the early return taken when physical or
        /// control settings are missing, after an error box is shown. Settings that do not
        /// implement `IPotentiometerDeviceSettings` throw. When `Potentiometer` is null, the method
        /// still ends valid but builds no control.
        /// </summary>
        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            IsValid = false;
            var controlSetting = deviceSettings.Control;
            var physicalSettings = deviceSettings.Physical;
            
            if (physicalSettings == null || controlSetting == null)
            {
                MessageBox.Show("Settings not available", "Error");             
                return;            
            }

            base.GetSettings(deviceSettings, settingsLoadType);

            var potSettings = deviceSettings as IPotentiometerDeviceSettings;
            if (potSettings == null)
                throw new Exception("Not correct settings");

            var settings = potSettings.Potentiometer;
            if (settings != null)
            {
                // Only index 0 of `VelocityUnit` is edited, within the range 0 to `MaxVelUnit`.
                // The current factor is applied straight after, so the first display already uses
                // the active units rather than waiting for a units event.
                VelocityViewModel = new MMScaledDecimalUpDownViewModel(_owner, settings.VelocityUnit[0], 0, 
                    physicalSettings.MaxVelUnit, UnitsManager.DeviceUnits.DisplayUnits(), "");
                VelocityViewModel.SetFactor(UnitsManager.Factor);
                ActiveSettings = settings.IsActiveSettings(settingsLoadType);
            }

            IsValid = true;

        }

        /// <summary>
        /// Throws the same exception as `GetSettings` for the wrong settings type. Only index 0 of
        /// `Positions` and `VelocityUnit` is written. `Positions[0]` always gets the fixed value
        /// `0x80`, whatever the user entered.
        /// </summary>
        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var potSettings = deviceSettings as IPotentiometerDeviceSettings;
            if (potSettings == null)
                throw new Exception("Not correct settings");

            var settings = potSettings.Potentiometer;
            if (settings != null)
            {
                settings.Positions[0] = 0x80;
                settings.VelocityUnit[0] = _velocityViewModel.ValueMM;
            }

        }

        /// <summary>
        /// The setter raises a property change so that bound views switch to each control instance
        /// created by `GetSettings`.
        /// </summary>
        public MMScaledDecimalUpDownViewModel VelocityViewModel
        {
            get
            {
                return _velocityViewModel;
            }
            set
            {
                _velocityViewModel = value;
                RaisePropertyChanged(() => VelocityViewModel);
            }
        }
    }
}
