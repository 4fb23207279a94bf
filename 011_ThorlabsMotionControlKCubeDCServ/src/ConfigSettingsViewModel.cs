/*
 * Defines the settings pages of the K-Cube DC servo dialog from a unit converter, the firmware
 * version and a stage-reset handler. BuildPageStructure creates a new list of six pages in a fixed
 * order, and each page holds section view models tied to the given owner. The version is read only
 * to decide whether the triggering section is enabled; the page itself is always added.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.KCube.DCServoUI.ViewModels
{
    /// <summary>
    /// The settings pages of the K-Cube DC servo: the DC servo pages, the K-Cube wheel, the
    /// triggering the firmware offers and a page that puts the stage back to its defaults.
    /// </summary>
    public class ConfigSettingsViewModel : ConfigSettingsBaseViewModel
    {
        /// <summary>
        /// Passed unchanged to the Defaults page, which performs the reset through it.
        /// </summary>
        private readonly IResetStageToDefaultsHandler _resetStageToDefaults;
        private Version _version;

        public ConfigSettingsViewModel(DeviceUnitConverter deviceUnitConverter, Version version, IResetStageToDefaultsHandler resetStageToDefaults)
            : base(deviceUnitConverter)
        {
            _version = version;
            _resetStageToDefaults = resetStageToDefaults;
        }

        /// <summary>
        /// The jog and rotation sections share one rotation mode link.
        /// </summary>
        public override List<MotorSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            // A new link is made on every call, so each page structure that is built has its own
            // link.
            var rotationModeLink = new RotationSettingsViewModel.RotationModeLink();
            var pages = new List<MotorSettingsPages>();

            pages.Add(new MotorSettingsPages("Moves / Jogs", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new DisplayUnitsSettingsViewModel(UnitsManager, owner),
                new JogSettingsViewModel(UnitsManager, UnitConverter, owner, rotationModeLink),
                new VelocitySettingsViewModel(UnitsManager, owner),
                new BacklashSettingsViewModel(UnitsManager, owner)
            }));

            pages.Add(new MotorSettingsPages("Rotation", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new RotationSettingsViewModel(UnitsManager, owner, rotationModeLink)
            }));

            pages.Add(new MotorSettingsPages("Stage / Axis", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new PhysicalSettingsViewModel(UnitsManager, owner),
                new StageSettingsViewModel(UnitsManager, owner),
                new HomingSettingsViewModel(UnitsManager, owner),
                new LimitSwitchesSettingsViewModel(UnitsManager, owner),
                new SoftwareLimitsModesSettingsViewModel(owner)
            }));

            pages.Add(new MotorSettingsPages("Advanced", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new ServoSettingsViewModel(UnitsManager, owner),
                new KCubeMMISettingsViewModel(UnitsManager, owner),
                new DriveArraySettingsViewModel(UnitsManager, owner)
            }));

            // The firmware line decides the triggering, as on the brushless K-Cube.
            bool triggeringIsAvailable = _version.Major == 1 ? _version >= new Version(1, 0, 6) : _version >= new Version(2, 0, 3);

            // When Major is 1, the version must reach 1.0.6. Any other Major, such as 0, 2 or 3,
            // is compared against 2.0.3, so 1.0.5 fails and 3.0.0 passes. The page is added even
            // when triggering is unavailable; the flag goes to the section view model instead.
            pages.Add(new MotorSettingsPages("Triggering", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new KCubeTriggerConfigViewModel(UnitsManager, owner, 0.001m, 1000, triggeringIsAvailable, 1)
            }));

            // The handler from the constructor reaches this last page, so a reset runs only from
            // here.
            pages.Add(new MotorSettingsPages("Defaults", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new ResetStageToDefaultsViewModel(owner, _resetStageToDefaults)
            }));

            return pages;
        }
    }
}
