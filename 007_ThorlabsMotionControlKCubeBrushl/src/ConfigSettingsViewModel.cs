/*
 * Builds the ordered settings pages for a brushless KCube motor, where each page groups settings
 * view models that all edit the same owner source. The constructor only stores the firmware
 * version, the PID tuner content and the reset handler. BuildPageStructure uses these to assemble
 * seven pages and keeps the position-loop view model in a field. SetParent only has an effect
 * after BuildPageStructure has run, because until then that field is null and SetParent does
 * nothing.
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

namespace Thorlabs.MotionControl.KCube.BrushlessMotorUI.ViewModels
{
    public class ConfigSettingsViewModel : ConfigSettingsBaseViewModel 
    {
        /// <summary>
        /// Handed to the Defaults page so that page can reset the stage; it is supplied once at
        /// construction.
        /// </summary>
        private readonly IResetStageToDefaultsHandler _resetStageToDefaults;
        private readonly IPIDTunerContent _tunerContent;
        /// <summary>
        /// Set by BuildPageStructure and read by SetParent, so it links the two calls; each rebuild
        /// replaces it.
        /// </summary>
        private BrushlessPositionLoopSettingsViewModel _positionLoopSettings;
        /// <summary>
        /// Firmware version, used only to decide whether the triggering page is enabled.
        /// </summary>
        private Version _version;

        public ConfigSettingsViewModel(DeviceUnitConverter deviceUnitConverter, Version version, IPIDTunerContent tunerContent, IResetStageToDefaultsHandler resetStageToDefaults):base(deviceUnitConverter)
        {
            _version = version;
            _resetStageToDefaults = resetStageToDefaults;
            _tunerContent = tunerContent;
        }

        public override List<MotorSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            // The same link object is passed to both the jog and the rotation view models, so both
            // refer to one shared rotation-mode link.
            var rotationModeLink = new RotationSettingsViewModel.RotationModeLink();

            var pages = new List<MotorSettingsPages>();

            var page = new MotorSettingsPages("Moves / Jogs", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                {
                    new DisplayUnitsSettingsViewModel(UnitsManager, owner, 1),
                    new JogSettingsViewModel(UnitsManager, UnitConverter, owner, rotationModeLink, 2, false),
                    new VelocitySettingsViewModel(UnitsManager, owner, 1, false),
                    new BacklashSettingsViewModel(UnitsManager, owner, 2)
                });
            pages.Add(page);

            page = new MotorSettingsPages("Rotation", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                {
                    new RotationSettingsViewModel(UnitsManager, owner, rotationModeLink, 1)
                });
            pages.Add(page);

            page = new MotorSettingsPages("Stage / Axis", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new PhysicalSettingsViewModel(UnitsManager, owner, 1, null),
                new StageAxisSettingsViewModel(UnitsManager, owner, 2),
                new HomingSettingsViewModel(UnitsManager, owner, 1, false, false, true, null),
                new LimitSwitchesSettingsViewModel(UnitsManager, owner, 2),
                new SoftwareLimitsModesSettingsViewModel(owner, 1)
            });
            pages.Add(page);

            // Created before its page so the instance can be stored for SetParent; it is also
            // placed first on the Advanced page.
            _positionLoopSettings = new BrushlessPositionLoopSettingsViewModel(UnitsManager, owner, _tunerContent, 1, new DefaultPositionFeedbackLoopType());

            page = new MotorSettingsPages("Advanced", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                _positionLoopSettings,
                new KCubeBrushlessCurrentLoopSettingsViewModel(UnitsManager, owner, 1),
                new BrushlessElectricOutputSettingsViewModel(UnitsManager, owner, 2, true),
                new BrushlessTrackSettleSettingsViewModel(UnitsManager, owner, 2)
            });
            pages.Add(page);

            page = new MotorSettingsPages("Advanced - Misc", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new KCubeMMISettingsViewModel(UnitsManager, owner, 1),
                new VelocityProfileSettingsViewModel(UnitsManager, owner, 1),
                new DriveArraySettingsViewModel(UnitsManager, owner, 1)
            });
            pages.Add(page);

            // A major-1 version needs at least 1.0.6, and any other major version needs at least
            // 2.0.3. For example, 1.0.5 gives false, 1.0.6 gives true, 2.0.2 gives false and 2.0.3
            // gives true.
            bool triggeringIsAvailable = _version.Major == 1 ? _version >= new Version(1, 0, 6) : _version >= new Version(2, 0, 3);

            // The page is always added; the availability flag only goes into the trigger view
            // model.
            page = new MotorSettingsPages("Triggering", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new KCubeTriggerConfigViewModel(UnitsManager, owner, 0.001m, 1000, triggeringIsAvailable, 1)
            });
            pages.Add(page);

            page = new MotorSettingsPages("Defaults", new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new ResetStageToDefaultsViewModel(owner, _resetStageToDefaults, 1)
            });
            pages.Add(page);

            return pages;
        }


        /// <summary>
        /// Gives the position-loop view model a TunerFactory tied to the given window; call it
        /// after BuildPageStructure, or nothing is set.
        /// </summary>
        public virtual void SetParent(Window parent)
        {
            if (_positionLoopSettings != null)
            {
                _positionLoopSettings.TunerFactory = new TunerFactory(parent);
            }
        }
    }
}
