/*
 * Builds the ordered set of settings pages for a stepper motor configuration editor. Each page
 * groups sub view models that share the same units manager, unit converter and editing owner. Two
 * constructor flags change the result: `usesBowParams` adds a stepper velocity panel to the moves
 * page, and `trinamics` is passed on to the power panel. `BuildPageStructure` creates new view
 * model instances on every call and holds no state between calls.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.TCube.StepperMotorUI.ViewModels
{
    public class ConfigSettingsViewModel : ConfigSettingsBaseViewModel
    {
        /// <summary>
        /// Passed unchanged to `PowerSettingsViewModel` on the Advanced page and used nowhere else
        /// here.
        /// </summary>
        private readonly bool _trinamics;
        /// <summary>
        /// Decides whether the Moves / Jogs page gets an extra stepper velocity panel.
        /// </summary>
        private readonly bool _usesBowParams;

        public ConfigSettingsViewModel(DeviceUnitConverter deviceUnitConverter, bool trinamics, bool usesBowParams) 
            : base(deviceUnitConverter)
        {
            _usesBowParams = usesBowParams;
            _trinamics = trinamics;
        }

        /// <summary>
        /// Returns five pages in a fixed order: Moves / Jogs, Rotation, Calibration, Stage / Axis
        /// and Advanced. Every panel receives `owner`, so edits made in any panel are reported to
        /// the same source.
        /// </summary>
        public override List<MotorSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            var pages = new List<MotorSettingsPages>();

            var movesList = new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new DisplayUnitsSettingsViewModel(UnitsManager, owner),
                new JogSettingsViewModel(UnitsManager, UnitConverter, owner, null),
                new VelocitySettingsViewModel(UnitsManager, owner),
                new BacklashSettingsViewModel(UnitsManager, owner)
            };

            // For example, with `usesBowParams` false the moves page holds four panels; with it
            // true it holds five, and the stepper velocity panel comes last.
            if (_usesBowParams)
            {
                movesList.Add(new StepperVelocitySettingsViewModel(UnitsManager, owner));
            }

            var page = new MotorSettingsPages("Moves / Jogs", movesList);
            pages.Add(page);
            
            page = new MotorSettingsPages("Rotation", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new RotationSettingsViewModel(UnitsManager, owner, null),
            });
            pages.Add(page);
                        
            page = new MotorSettingsPages("Calibration", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new CalibrationSettingsViewModel(UnitsManager, owner, true),
            });
            pages.Add(page);

            page = new MotorSettingsPages("Stage / Axis", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {	
                new PhysicalSettingsViewModel(UnitsManager, owner, 1, null),				
                new StageSettingsViewModel(UnitsManager, owner),
                new HomingSettingsViewModel(UnitsManager, owner, 1, true, false, false, null),			
                new LimitSwitchesSettingsViewModel(UnitsManager, owner, 1),
                new SoftwareLimitsModesSettingsViewModel(owner)
            });
            pages.Add(page);

            page = new MotorSettingsPages("Advanced", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new PotentiometerSettingsExtViewModel(UnitsManager, owner),
                new IndicatorLEDSettingsViewModel(UnitsManager, owner),
                new PowerSettingsViewModel(UnitsManager, owner, 1, _trinamics, false),
                new ButtonSettingsViewModel(UnitsManager, owner),
                new DriveArraySettingsViewModel(UnitsManager, owner),
            });
            pages.Add(page);

            return pages;
        }
    }
}
