/*
 * Builds the settings editor layout for this servo controller by grouping settings page view
 * models into four named categories, in display order. Every page receives the same owner, and
 * most also take the inherited UnitsManager.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.TCube.DCServoUI.ViewModels
{
    public class ConfigSettingsViewModel : ConfigSettingsBaseViewModel
    {
        #region Constructor

        public ConfigSettingsViewModel(DeviceUnitConverter deviceUnitConverter)
            : base(deviceUnitConverter)
        {
        }

        #endregion

        #region ConfigSettingsBaseViewModel overrides

        /// <summary>
        /// Builds a fresh list and fresh pages on each call. Categories appear in the order they
        /// are added: Moves / Jogs, Rotation, Stage / Axis, then Advanced.
        /// </summary>
        public override List<MotorSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            // One link instance is passed to both the jog page and the rotation page, so the two
            // pages work with the same object. Creating a separate instance for each page would
            // break that connection.
            var rotationModeLink = new RotationSettingsViewModel.RotationModeLink();
            var categoryPages = new List<MotorSettingsPages>();
            // Of the pages in this category, only the jog page also receives UnitConverter
            // alongside UnitsManager.
            var categoryPage = new MotorSettingsPages("Moves / Jogs", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new DisplayUnitsSettingsViewModel(UnitsManager, owner),                
                new JogSettingsViewModel(UnitsManager, UnitConverter, owner, rotationModeLink),                
                new VelocitySettingsViewModel(UnitsManager, owner),
                new BacklashSettingsViewModel(UnitsManager, owner)
            });
            categoryPages.Add(categoryPage);

           
           categoryPage = new MotorSettingsPages("Rotation", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new RotationSettingsViewModel(UnitsManager, owner, rotationModeLink)
            });
            categoryPages.Add(categoryPage);

            // The software limits page is built from the owner alone, without UnitsManager.
            categoryPage = new MotorSettingsPages("Stage / Axis", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new PhysicalSettingsViewModel(UnitsManager, owner),                
                new StageSettingsViewModel(UnitsManager, owner),                
                new HomingSettingsViewModel(UnitsManager, owner),                
                new LimitSwitchesSettingsViewModel(UnitsManager, owner),
                new SoftwareLimitsModesSettingsViewModel(owner)
            });
            categoryPages.Add(categoryPage);

            categoryPage = new MotorSettingsPages("Advanced", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {                
                new PotentiometerSettingsViewModel(UnitsManager, owner),                
                new ServoSettingsViewModel(UnitsManager, owner),                
                new IndicatorLEDSettingsViewModel(UnitsManager, owner),                
                new ButtonSettingsViewModel(UnitsManager, owner),                
                new DriveArraySettingsViewModel(UnitsManager, owner)
            });
            categoryPages.Add(categoryPage);

            return categoryPages;
        }

        #endregion
    }
}
