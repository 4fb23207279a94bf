/*
 * Builds the tabbed settings layout for a brushless motor configuration dialog. The constructor
 * stores the PID tuner content, and BuildPageStructure then creates five pages of settings view
 * models that all edit the same owner. BuildPageStructure also keeps the position loop view model
 * in a field. That lets SetParent later attach a tuner factory bound to a window, so SetParent
 * only has an effect after BuildPageStructure has run.
 */
using System.Collections.Generic;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.Models.Brushless;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;

namespace Thorlabs.MotionControl.TDIEngineUI.ViewModels
{
    /// <seealso cref="Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings.ConfigSettingsBaseViewModel" />
    public class ConfigSettingsViewModel : ConfigSettingsBaseViewModel
    {
        #region Fields

        /// <summary>
        /// The tuner content
        /// </summary>
        private readonly IPIDTunerContent _tunerContent;

        /// <summary>
        /// The position loop settings
        /// </summary>
        private BrushlessPositionLoopSettingsViewModel _positionLoopSettings;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigSettingsViewModel"/> class.
        /// </summary>
        /// <param name="deviceUnitConverter">The converter.</param>
        /// <param name="tunerContent">Content of the tuner.</param>
        public ConfigSettingsViewModel(DeviceUnitConverter deviceUnitConverter, IPIDTunerContent tunerContent)
            : base(deviceUnitConverter)
        {
            // The tuner content is not used here; it is passed on to the position loop view model
            // that BuildPageStructure creates.
            _tunerContent = tunerContent;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Build the page structure.
        /// Each page is a tab.  Each page contains a list of SettingsBaseViewModel
        /// </summary>
        public override List<MotorSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            // One link object is handed to both JogSettingsViewModel and
            // RotationSettingsViewModel, so the Moves / Jogs and Rotation pages share the same
            // instance; separate instances would give each page its own link.
            var rotationLink = new RotationSettingsViewModel.RotationModeLink();
            // The order in which pages are added sets the tab order: Moves / Jogs, Rotation, Stage
            // / Axis, Advanced, then Advanced - Misc.
            var pages = new List<MotorSettingsPages>();

            //Jog Parameters
            //Backlash
            var motionsPage = new MotorSettingsPages("Moves / Jogs", new List<SettingsBaseViewModel<GenericMotorCLI.Settings.IMotorDeviceSettings>>
            {
                new DisplayUnitsSettingsViewModel(UnitsManager, owner, 1),
                new JogSettingsViewModel(UnitsManager, UnitConverter, owner, rotationLink, 2, false),
                new VelocitySettingsViewModel(UnitsManager, owner, 1, false),
                new BacklashSettingsViewModel(UnitsManager, owner, 2),
            });

            // Moves / Jogs is added first, so it becomes the first tab.
            pages.Add(motionsPage);

            //Rotation Mode
            var rotationsPage = new MotorSettingsPages("Rotation", new List<SettingsBaseViewModel<GenericMotorCLI.Settings.IMotorDeviceSettings>>
            {
                new RotationSettingsViewModel(UnitsManager, owner, rotationLink, 1),
            });

            // The Rotation page holds a single view model, the one that shares the rotation link
            // with the jog settings.
            pages.Add(rotationsPage);

            //PhysicalSettingsViewModel
            //StageAxisSettingsViewModel
            //HomingSettingsViewModel
            //LimitSwitchesSettingsViewModel
            //SoftwareLimitsModesSettingsViewModel
            var stagePage = new MotorSettingsPages("Stage / Axis", new List<SettingsBaseViewModel<GenericMotorCLI.Settings.IMotorDeviceSettings>> {
                new PhysicalSettingsViewModel(UnitsManager, owner, 1),
                new StageAxisSettingsViewModel(UnitsManager, owner, 2),
                new HomingSettingsViewModel(UnitsManager, owner, 1, true, false, true),
                new LimitSwitchesSettingsViewModel(UnitsManager, owner, 2),
                new SoftwareLimitsModesSettingsViewModel(owner, 1)
            });

            // Stage / Axis is the third tab; its homing view model is the only one on this page
            // built with extra boolean options.
            pages.Add(stagePage);

            //BrushlessPositionLoopSettingsViewModel
            //BrushlessCurrentLoopSettingsViewModel
            //BrushlessElectricOutputSettingsViewModel
            //BrushlessTrackSettleSettingsViewModel
            _positionLoopSettings = new BrushlessPositionLoopSettingsViewModel(UnitsManager, owner, _tunerContent, 1, new DefaultPositionFeedbackLoopType(), BrushlessPositionLoopSettingsViewModel.ShowParameterFlags.DisplayServoUpdateRate | BrushlessPositionLoopSettingsViewModel.ShowParameterFlags.DisplayTrackingSettings);
            // The position loop view model is assigned to the field before it goes on the Advanced
            // page, so SetParent can reach it later. Each call to this method replaces the field,
            // so only the newest instance is reachable. On this page the two current loop view
            // models differ in the loop type they receive, settled or default.
            var advancedPage = new MotorSettingsPages("Advanced", new List<SettingsBaseViewModel<GenericMotorCLI.Settings.IMotorDeviceSettings>>
            {
                _positionLoopSettings,
                new BrushlessCurrentLoopSettingsViewModel(UnitsManager, owner, 1, new SettledCurrentFeedbackLoopType(), true),
                new BrushlessCurrentLoopSettingsViewModel(UnitsManager, owner, 2, new DefaultCurrentFeedbackLoopType(), true),
                new BrushlessElectricOutputSettingsViewModel(UnitsManager, owner, 2, BrushlessElectricOutputSettingsViewModel.ShowParameterFlags.ShowHallOffset | BrushlessElectricOutputSettingsViewModel.ShowParameterFlags.ShowPhase | BrushlessElectricOutputSettingsViewModel.ShowParameterFlags.ShowResistance | BrushlessElectricOutputSettingsViewModel.ShowParameterFlags.ShowSpeedRegulationGain),
                new BrushlessTrackSettleSettingsViewModel(UnitsManager, owner, 2),

            });

            // Advanced is added before Advanced - Misc, so the two advanced tabs appear in that
            // order.
            pages.Add(advancedPage);

            //VelocityProfileSettingsViewModel
            //JoystickSettingsViewModel
            //HardwareTriggeringSettingsViewModel
            //DriveArraySettingsViewModel
            var moreAdvPage = new MotorSettingsPages("Advanced - Misc", new List<SettingsBaseViewModel<GenericMotorCLI.Settings.IMotorDeviceSettings>>
            {
                new VelocityProfileSettingsViewModel(UnitsManager, owner, 1),
                new JoystickSettingsViewModel(UnitsManager, owner, false, 2),
                new HardwareTriggeringSettingsViewModel(UnitsManager, owner, 1),
                new DriveArraySettingsViewModel(UnitsManager, owner, 1),
            });

            // Advanced - Misc is added last and becomes the final tab.
            pages.Add(moreAdvPage);

            // A new list is built on every call; nothing here keeps a reference to it.
            return pages;
        }

        /// <summary>
        /// Sets the parent.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public virtual void SetParent(Window parent)
        {
            // The field stays null until BuildPageStructure has run, so calling SetParent earlier
            // leaves no tuner factory in place.
            if (_positionLoopSettings != null)
            {
                // A new factory tied to the given window replaces any earlier one on each call.
                _positionLoopSettings.TunerFactory = new TunerFactory(parent);
            }
        }

        #endregion
    }
}
