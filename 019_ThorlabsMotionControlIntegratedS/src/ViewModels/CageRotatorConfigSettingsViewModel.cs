/*
 * Builds the settings-page layout for a cage rotator stage, grouping the individual motor settings
 * view models under named tabs. The derived class holds the reset-to-defaults handler from
 * construction until BuildPageStructure is called with the editable owner. Each page lists its
 * child view models in display order, and every child is given the same owner so that edits can
 * report back to it. The last tab, Defaults, is the only one that uses the handler.
 */
namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI.ViewModels
{
    using System.Collections.Generic;

    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericMotorCLI;
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;
    using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
    using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;

    public class CageRotatorConfigSettingsViewModel : ConfigSettingsBaseViewModel
    {
        /// <summary>
        /// Not used until BuildPageStructure creates the Defaults page, where it is passed to
        /// ResetStageToDefaultsViewModel.
        /// </summary>
        private readonly IResetStageToDefaultsHandler _resetStageToDefaults;

        public CageRotatorConfigSettingsViewModel(
            DeviceUnitConverter deviceUnitConverter,
            IResetStageToDefaultsHandler resetStageToDefaults)
            : base(deviceUnitConverter)
        {
            this._resetStageToDefaults = resetStageToDefaults;
        }

        /// <summary>
        /// Returns a new list on each call, with six pages in fixed tab order: Moves / Jogs,
        /// Calibration, Rotation, Stage / Axis, Advanced, Defaults. Nothing is cached, so each call
        /// creates fresh child view models bound to the given owner.
        /// </summary>
        public override List<MotorSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            var pageStructure = new List<MotorSettingsPages>();

            // One constant is shared by almost every child view model. The hardware-triggering
            // entry on the Advanced page passes the literal 2 instead.
            const int PageNumber = 1;

            // A single local is reused for each page. Each instance is added to pageStructure
            // before the local is reassigned, so no page is lost.
            var settingsPage = new MotorSettingsPages(
                "Moves / Jogs",
                new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                {
                    new DisplayUnitsSettingsViewModel(this.UnitsManager, owner, PageNumber),
                    new JogSettingsViewModel(this.UnitsManager, this.UnitConverter, owner, null, PageNumber),
                    new VelocitySettingsViewModel(this.UnitsManager, owner, PageNumber),
                    new BacklashSettingsViewModel(this.UnitsManager, owner, PageNumber),
                    new StepperVelocitySettingsViewModel(this.UnitsManager, owner, PageNumber)
                });

            pageStructure.Add(settingsPage);

            settingsPage = new MotorSettingsPages(
                "Calibration",
                new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                {
                    new CalibrationSettingsViewModel(this.UnitsManager, owner, false, PageNumber)
                });

            pageStructure.Add(settingsPage);

            settingsPage = new MotorSettingsPages(
                "Rotation",
                new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                {
                    new RotationSettingsViewModel(this.UnitsManager, owner, null, PageNumber)
                });

            pageStructure.Add(settingsPage);

            settingsPage = new MotorSettingsPages(
                "Stage / Axis",
                new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                {
                    new PhysicalSettingsViewModel(this.UnitsManager, owner, PageNumber),
                    new StageSettingsViewModel(this.UnitsManager, owner, false, PageNumber),
                    new HomingSettingsViewModel(this.UnitsManager, owner, PageNumber),
                    new LimitSwitchesSettingsViewModel(this.UnitsManager, owner, PageNumber),
                    new SoftwareLimitsModesSettingsViewModel(owner, PageNumber)
                });

            pageStructure.Add(settingsPage);

            // The Advanced list is built as its own variable before the page is created, unlike
            // the other pages, which take their list inline.
            var advancedPageViewModelList = new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                               {
                                   new PowerSettingsViewModel(this.UnitsManager, owner, PageNumber, true),
                                   new ButtonSettingsViewModel(this.UnitsManager, owner, PageNumber),
                                   new DriveArraySettingsViewModel(this.UnitsManager, owner, PageNumber),
                                   new HardwareTriggeringSettingsViewModel(this.UnitsManager, owner, 2)
                               };

            settingsPage = new MotorSettingsPages(
                "Advanced",
                advancedPageViewModelList
                );
            pageStructure.Add(settingsPage);

            settingsPage = new MotorSettingsPages(
                "Defaults",
                new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                {
                    new ResetStageToDefaultsViewModel(owner, this._resetStageToDefaults, PageNumber)
                });

            pageStructure.Add(settingsPage);

            return pageStructure;
        }
    }
}
