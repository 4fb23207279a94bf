/*
 * Builds the list of settings pages that the benchtop stepper settings dialog shows, in a fixed
 * order: Moves / Jogs, Rotation, Stage / Axis, then Advanced. Each editor is created with the
 * base's UnitsManager and, for jogs, its UnitConverter, together with the owner given to
 * BuildPageStructure. The two flags set at construction decide only which editors the Advanced
 * page gets. For example, with both flags false Advanced holds two editors, drive array and power.
 * With both true it holds four: drive array, power, joystick and PID loop encoder.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorUI.ViewModels
{
    /// <summary>
    /// The pages of the benchtop stepper settings; the joystick and PID encoder editors appear only
    /// when the channel uses them.
    /// </summary>
    public class ConfigSettingsViewModel : ConfigSettingsBaseViewModel
    {
        /// <summary>
        /// Both flags are fixed when the view model is constructed, so every later call to
        /// BuildPageStructure gives the same page layout.
        /// </summary>
        private readonly bool _usesJoystick;
        private readonly bool _usePIDEncoding;

        /// <summary>
        /// The unit converter goes to the base type, which supplies UnitsManager and UnitConverter
        /// to the page editors.
        /// </summary>
        public ConfigSettingsViewModel(DeviceUnitConverter deviceUnitConverter, bool usesJoystick, bool usePIDEncoding) : base(deviceUnitConverter)
        {
            _usesJoystick = usesJoystick;
            _usePIDEncoding = usePIDEncoding;
        }

        /// <summary>
        /// Every call creates fresh editor instances, and each of them receives the same owner.
        /// </summary>
        public override List<MotorSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            var pages = new List<MotorSettingsPages>
            {
                new MotorSettingsPages("Moves / Jogs", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                {
                    new DisplayUnitsSettingsViewModel(UnitsManager, owner),
                    new JogSettingsViewModel(UnitsManager, UnitConverter, owner),
                    new VelocitySettingsViewModel(UnitsManager, owner),
                    new BacklashSettingsViewModel(UnitsManager, owner),
                    new StepperVelocitySettingsViewModel(UnitsManager, owner),
                }),
                new MotorSettingsPages("Rotation", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                {
                    new RotationSettingsViewModel(UnitsManager, owner),
                }),
                new MotorSettingsPages("Stage / Axis", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                {
                    new PhysicalSettingsViewModel(UnitsManager, owner, limitsModel: null),
                    new StageSettingsViewModel(UnitsManager, owner),
                    new HomingSettingsViewModel(UnitsManager, owner, 1, true, false, false, limitsModel: null),
                    new LimitSwitchesSettingsViewModel(UnitsManager, owner),
                    new SoftwareLimitsModesSettingsViewModel(owner),
                }),
            };

            // Drive array and power are always on the Advanced page; the optional editors are
            // appended after them.
            var advanced = new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new DriveArraySettingsViewModel(UnitsManager, owner),
                new PowerSettingsViewModel(UnitsManager, owner),
            };
            if (_usesJoystick)
            {
                advanced.Add(new JoystickSettingsViewModel(UnitsManager, owner));
            }
            if (_usePIDEncoding)
            {
                advanced.Add(new PIDLoopEncoderSettingsViewModel(owner));
            }
            // Advanced is added last and is always present, even when neither optional editor is
            // included.
            pages.Add(new MotorSettingsPages("Advanced", advanced));
            return pages;
        }
    }
}
