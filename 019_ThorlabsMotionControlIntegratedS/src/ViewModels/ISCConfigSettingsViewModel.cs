/*
 * Builds the ordered pages of settings panels for a motor configuration dialog. There are four
 * pages: "Moves / Jogs", "Calibration", "Stage / Axis" and "Advanced". The four flags fixed at
 * construction either add optional panels or are passed through to individual panels. Each
 * BuildPageStructure call creates new lists and new panel view models, all bound to the given
 * owner.
 */
namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI.ViewModels
{
    using System.Collections.Generic;

    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericMotorCLI;
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;
    using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;

    public class ISCConfigSettingsViewModel : ConfigSettingsBaseViewModel
    {
        /// <summary>
        /// Passed only to the power settings panel on the Advanced page.
        /// </summary>
        private readonly bool _trinamics;
        /// <summary>
        /// When true, a stepper velocity panel is appended as the last panel of the moves page.
        /// </summary>
        private readonly bool _usesBowParams;
        /// <summary>
        /// When true, a potentiometer panel becomes the first panel of the Advanced page.
        /// </summary>
        private readonly bool _usesPotSettings;
        /// <summary>
        /// Passed only to the homing settings panel on the Stage / Axis page.
        /// </summary>
        private readonly bool _ignoresHomeVelocity;

        public ISCConfigSettingsViewModel(
            DeviceUnitConverter deviceUnitConverter,
            bool trinamics,
            bool usesBowParams,
            bool usesPotSettings,
            bool ignoresHomeVelocity)
            : base(deviceUnitConverter)
        {
            _usesPotSettings = usesPotSettings;
            _usesBowParams = usesBowParams;
            _trinamics = trinamics;
            _ignoresHomeVelocity = ignoresHomeVelocity;
        }

        /// <summary>
        /// Page order in the returned list is fixed: moves, calibration, stage, then advanced. For
        /// example, with both optional flags set, the moves page has five panels and the Advanced
        /// page has four, with the potentiometer panel first. With neither flag set, those pages
        /// have four and three panels.
        /// </summary>
        public override List<MotorSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            List<MotorSettingsPages> settingsPages = new List<MotorSettingsPages>();

            List<SettingsBaseViewModel<IMotorDeviceSettings>> movementSettings =
                new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                    {
                        new DisplayUnitsSettingsViewModel(UnitsManager, owner, 1),
                        new JogSettingsViewModel(UnitsManager, UnitConverter, owner, null, 1, false),
                        new VelocitySettingsViewModel(UnitsManager, owner, 1, false),
                        new BacklashSettingsViewModel(UnitsManager, owner, 1)
                    };
            // The optional panel is added before the page is built from this list, so it appears
            // after the backlash panel.
            if (_usesBowParams)
            {
                movementSettings.Add(new StepperVelocitySettingsViewModel(UnitsManager, owner, 1));
            }
            MotorSettingsPages settingsPage = new MotorSettingsPages("Moves / Jogs",movementSettings);
            settingsPages.Add(settingsPage);
            settingsPage = new MotorSettingsPages("Calibration",
                                                  new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                                                      {
                                                          new CalibrationSettingsViewModel(UnitsManager, owner, false, 1),
                                                      });
            settingsPages.Add(settingsPage);
            settingsPage = new MotorSettingsPages("Stage / Axis",
                                                  new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                                                      {
                                                          new PhysicalSettingsViewModel(UnitsManager, owner, 1, null),
                                                          new StageSettingsViewModel(UnitsManager, owner, false, 1),
                                                          new HomingSettingsViewModel(UnitsManager, owner, 1, true, _ignoresHomeVelocity, false, null),
                                                          new LimitSwitchesSettingsViewModel(UnitsManager, owner, 1),
                                                          new SoftwareLimitsModesSettingsViewModel(owner, 1)
                                                      });

            settingsPages.Add(settingsPage);
            List<SettingsBaseViewModel<IMotorDeviceSettings>> advancedSettings =
                new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                    {
                        new PowerSettingsViewModel(UnitsManager, owner, 1, _trinamics),
                        new ButtonSettingsViewModel(UnitsManager, owner, 1),
                        new DriveArraySettingsViewModel(UnitsManager, owner, 1)
                    };
            // Insert at index 0 places the potentiometer panel ahead of the power, button and
            // drive array panels.
            if (_usesPotSettings)
            {
                advancedSettings.Insert(0, new PotentiometerSettingsExtViewModel(UnitsManager, owner, 1));
            }
            settingsPage = new MotorSettingsPages("Advanced", advancedSettings);
            settingsPages.Add(settingsPage);
            return settingsPages;
        }
    }
}
