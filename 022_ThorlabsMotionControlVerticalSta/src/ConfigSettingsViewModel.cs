/*
 * Builds the motor settings dialog as five named pages, in order: Moves / Jogs, Stage / Axis,
 * Advanced, I/O and Defaults. Each page holds sub-view-models that share the owner passed to
 * BuildPageStructure and the units manager from the base class. Two static limit objects narrow
 * the ranges offered by the physical and homing editors. The reset handler given to the
 * constructor reaches only the Defaults page.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.VerticalStageUI.ViewModels
{
    public class ConfigSettingsViewModel : ConfigSettingsBaseViewModel
    {
        #region Fields

        /// <summary>
        /// Stored once at construction and handed unchanged to every Defaults page this instance
        /// builds.
        /// </summary>
        private readonly IResetStageToDefaultsHandler _resetStageToDefaults;
        private Version _version;

        /// <summary>
        /// Shared by all instances and passed only to the physical editor: minimum and maximum
        /// position are each held to 0 to 30, and maximum velocity, continuous velocity and
        /// acceleration to 0.1 to 10.
        /// </summary>
        private static PhysicalSettingsViewModel.PhysicalSettingsLimits _kvsLimits = new PhysicalSettingsViewModel.PhysicalSettingsLimits
        {
            // max/min position
            MinMinPosition = 0.0m,
            MaxMinPosition = 30.0m,
            MinMaxPosition = 0.0m,
            MaxMaxPosition = 30.0m,
            // velocity
            MinMaxVelocity = 0.1m,
            MaxMaxVelocity = 10m,
            MinMaxContinuousVelocity = 0.1m,
            MaxMaxContinuousVelocity = 10m,
            MinMaxAcceleration = 0.1m,
            MaxMaxAcceleration = 10m
        };

        /// <summary>
        /// Keeps the homing editor's velocity between 0.1 and 2.
        /// </summary>
        private static HomingSettingsViewModel.PhysicalSettingsLimits
            _kvsHomeLimits =
            new HomingSettingsViewModel.PhysicalSettingsLimits
            {
                MinHomeVelocity = 0.1m,
                MaxHomeVelocity = 2m
            };

        #endregion

        #region Constructor

        /// <summary>
        /// The converter goes to the base constructor, and the jog editor later reads it back
        /// through UnitConverter.
        /// </summary>
        public ConfigSettingsViewModel(DeviceUnitConverter deviceUnitConverter, Version version, IResetStageToDefaultsHandler resetStageToDefaults) : base(deviceUnitConverter)
        {
            _version = version;
            _resetStageToDefaults = resetStageToDefaults;
        }

        #endregion Constructor
        #region Methods

        /// <summary>
        /// Returns a new list and new page view models on every call, so nothing is shared between
        /// two builds. The rotation-mode link is created here and given only to the jog editor.
        /// </summary>
        public override List<MotorSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            RotationSettingsViewModel.RotationModeLink rotationModeLink = new RotationSettingsViewModel.RotationModeLink();
            var pageStructure = new List<MotorSettingsPages>();
            var page = new MotorSettingsPages("Moves / Jogs",
                new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                {
                    new DisplayUnitsSettingsViewModel(UnitsManager, owner),       
                    new JogSettingsViewModel(UnitsManager, UnitConverter, owner, rotationModeLink),
                    new VelocitySettingsViewModel(UnitsManager, owner,isBrushlessMotor:false), 
                    new BacklashSettingsViewModel(UnitsManager, owner)
                });
            pageStructure.Add(page);

            page = new MotorSettingsPages("Stage / Axis",
                new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                {
                    new PhysicalSettingsViewModel(UnitsManager, owner,limits:_kvsLimits),
                    new StageSettingsViewModel(UnitsManager, owner),
                    new HomingSettingsViewModel(UnitsManager, owner, 1, true,false,false, _kvsHomeLimits),
                    new SoftwareLimitsModesSettingsViewModel(owner)
                });
            pageStructure.Add(page);

            page = new MotorSettingsPages("Advanced",
                new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                {
                    new ServoSettingsViewModel(UnitsManager, owner),
                    new BrushlessTrackSettleSettingsViewModel(UnitsManager, owner)
                });
            pageStructure.Add(page);

            page = new MotorSettingsPages("I/O",
                new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                {
                    new KCubeTriggerConfigViewModel(UnitsManager, owner, 1m, 32767m, true)
                });
            pageStructure.Add(page);


            page = new MotorSettingsPages("Defaults",
                new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                {
                    new ResetStageToDefaultsViewModel(owner, _resetStageToDefaults)
                });
            pageStructure.Add(page);

            return pageStructure;
        }

        #endregion Methods
    }
}
