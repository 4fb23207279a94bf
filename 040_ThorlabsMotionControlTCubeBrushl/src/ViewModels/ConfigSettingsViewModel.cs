/*
 * Lays out the settings dialog for the brushless motor as six named pages, in this order: moves
 * and jogs, rotation, stage and axis, advanced, advanced misc and defaults. Each call to
 * BuildPageStructure creates fresh page view models against the given owner and keeps the position
 * loop page in a field. SetParent later reads that field to give the page a TunerFactory for the
 * parent window. A later rebuild replaces the page, so SetParent has to be called again after it.
 */
using System.Collections.Generic;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.Models.Brushless;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;

namespace Thorlabs.MotionControl.TCube.BrushlessMotorUI.ViewModels
{
    /// <summary>
    /// Settings pages for the brushless T-Cube; once a parent window is known the position loop
    /// page gets a tuner factory.
    /// </summary>
    public class ConfigSettingsViewModel : ConfigSettingsBaseViewModel
    {
        /// <summary>
        /// Handed unchanged to the view model of the Defaults page.
        /// </summary>
        private readonly IResetStageToDefaultsHandler _resetStageToDefaults;
        /// <summary>
        /// Handed to the position loop page, alongside the tuner factory that SetParent installs.
        /// </summary>
        private readonly IPIDTunerContent _tunerContent;
        /// <summary>
        /// Null until BuildPageStructure runs, and replaced on every later run.
        /// </summary>
        private BrushlessPositionLoopSettingsViewModel _positionLoopSettings;

        public ConfigSettingsViewModel(DeviceUnitConverter deviceUnitConverter, IPIDTunerContent tunerContent, IResetStageToDefaultsHandler resetStageToDefaults) : base(deviceUnitConverter)
        {
            _resetStageToDefaults = resetStageToDefaults;
            _tunerContent = tunerContent;
        }

        public override List<MotorSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            // The jog page and the rotation page share one rotation mode.
            var rotationModeLink = new RotationSettingsViewModel.RotationModeLink();
            var pages = new List<MotorSettingsPages>();

            // Display units, jog, velocity and backlash share the first page. Only the jog page
            // also receives the unit converter and the rotation mode link.
            pages.Add(new MotorSettingsPages("Moves / Jogs", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new DisplayUnitsSettingsViewModel(UnitsManager, owner, 1),
                new JogSettingsViewModel(UnitsManager, UnitConverter, owner, rotationModeLink, 2, false),
                new VelocitySettingsViewModel(UnitsManager, owner, 1, false),
                new BacklashSettingsViewModel(UnitsManager, owner, 2)
            }));

            pages.Add(new MotorSettingsPages("Rotation", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new RotationSettingsViewModel(UnitsManager, owner, rotationModeLink, 1)
            }));

            pages.Add(new MotorSettingsPages("Stage / Axis", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new PhysicalSettingsViewModel(UnitsManager, owner, 1, null),
                new StageAxisSettingsViewModel(UnitsManager, owner, 2),
                new HomingSettingsViewModel(UnitsManager, owner, 1, false, false, true, null),
                new LimitSwitchesSettingsViewModel(UnitsManager, owner, 2),
                new SoftwareLimitsModesSettingsViewModel(owner, 1)
            }));

            // Built before the Advanced list and kept in the field, so SetParent reaches the same
            // instance that the dialog shows.
            _positionLoopSettings = new BrushlessPositionLoopSettingsViewModel(UnitsManager, owner, _tunerContent, 1, new DefaultPositionFeedbackLoopType());

            // The two current loop pages take different feedback loop types, settled and default,
            // and different integer arguments after the owner.
            pages.Add(new MotorSettingsPages("Advanced", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                _positionLoopSettings,
                new BrushlessCurrentLoopSettingsViewModel(UnitsManager, owner, 1, new SettledCurrentFeedbackLoopType(), true),
                new BrushlessCurrentLoopSettingsViewModel(UnitsManager, owner, 2, new DefaultCurrentFeedbackLoopType(), true),
                new BrushlessElectricOutputSettingsViewModel(UnitsManager, owner, 2, true),
                new BrushlessTrackSettleSettingsViewModel(UnitsManager, owner, 2)
            }));

            pages.Add(new MotorSettingsPages("Advanced - Misc", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new VelocityProfileSettingsViewModel(UnitsManager, owner, 1),
                new JoystickSettingsViewModel(UnitsManager, owner, false, 2),
                new DriveArraySettingsViewModel(UnitsManager, owner, 1)
            }));

            pages.Add(new MotorSettingsPages("Defaults", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new ResetStageToDefaultsViewModel(owner, _resetStageToDefaults, 1)
            }));

            return pages;
        }

        /// <summary>
        /// Does nothing before BuildPageStructure has made the position loop page.
        /// </summary>
        public virtual void SetParent(Window parent)
        {
            if (_positionLoopSettings != null)
            {
                // Each call installs a new TunerFactory for the given window, replacing any
                // earlier one on the current page.
                _positionLoopSettings.TunerFactory = new TunerFactory(parent);
            }
        }
    }
}
