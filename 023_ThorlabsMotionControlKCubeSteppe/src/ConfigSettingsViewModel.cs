/*
 * Builds the tabbed settings pages for a KCube stepper motor configuration dialog. The constructor
 * compares the hardware version with _hardwareVersionOverriding to decide whether the
 * limit-switch, software-limit and power sections are left out. Initialize decides whether the PID
 * encoder section appears, using the settings it receives, and then hands off to the base.
 * BuildPageStructure reads both flags and returns six pages in a fixed order: Moves / Jogs,
 * Rotation, Calibration, Stage / Axis, Advanced and Triggering.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;

using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.KCube.StepperMotorUI.ViewModels
{
    public class ConfigSettingsViewModel : ConfigSettingsBaseViewModel
    {
        private DeviceManagerCLI.Version _version;
        /// <summary>
        /// Only a hardware version exactly equal to _hardwareVersionOverriding sets this. For
        /// example, 4 sets it and 3 leaves it false, which keeps the full section collection.
        /// </summary>
        private bool _overrideSettingsCollection;
        /// <summary>
        /// Recomputed on every Initialize call, so BuildPageStructure reflects the settings most
        /// recently passed in.
        /// </summary>
        private bool _showPIDEncoder;

        /// <summary>
        /// Hardware version that uses a different settings collection
        /// </summary>
        private int _hardwareVersionOverriding = 4;
        public ConfigSettingsViewModel(DeviceUnitConverter deviceUnitConverter, DeviceManagerCLI.Version version, int hardwareVersion) : base(deviceUnitConverter)
        {
            _version = version;

            if (hardwareVersion == _hardwareVersionOverriding)
            {
                _overrideSettingsCollection = true;
            }
        }

        public override void Initialize(IEditableSource owner, IMotorDeviceSettings deviceSettings,
            bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Reset first, so an earlier Initialize with PID-capable settings cannot leave the
            // page visible for settings that lack it.
            _showPIDEncoder = false;
            if (deviceSettings is IPIDLoopEncoderSettings)
            {
                var PIDSettings = (IPIDLoopEncoderSettings) deviceSettings;
                // Only a nonzero coefficient shows the page. A value of 0m hides it, while 1.5m
                // shows it, as does any negative value.
                if (PIDSettings.PIDLoopEncoder.EncoderPIDCalibCoeff != 0m)
                {
                    _showPIDEncoder = true;
                }
            }
            // The flag is already settled before the base initialisation runs.
            base.Initialize(owner,deviceSettings,currentSettings,settingsLoadOption);
        }

        public override List<MotorSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            var MotorSettingsPages = new List<MotorSettingsPages>();

            List<SettingsBaseViewModel<IMotorDeviceSettings>> configPageContent = new List<SettingsBaseViewModel<IMotorDeviceSettings>>()
            {
                new DisplayUnitsSettingsViewModel(UnitsManager, owner),
                new JogSettingsViewModel(UnitsManager, UnitConverter, owner),
                new VelocitySettingsViewModel(UnitsManager, owner),
                new BacklashSettingsViewModel(UnitsManager, owner),
                new StepperVelocitySettingsViewModel(UnitsManager, owner),
            };
            var configItem = new MotorSettingsPages("Moves / Jogs", configPageContent);
            MotorSettingsPages.Add(configItem);

            configItem = new MotorSettingsPages("Rotation",new List<SettingsBaseViewModel<IMotorDeviceSettings>>()
            {
                new RotationSettingsViewModel(UnitsManager,owner),
            });
            MotorSettingsPages.Add(configItem);
            configItem = new MotorSettingsPages("Calibration", new List<SettingsBaseViewModel<IMotorDeviceSettings>>() {
                new CalibrationSettingsViewModel(UnitsManager,owner,true),
            });
            MotorSettingsPages.Add(configItem);

            List<SettingsBaseViewModel<IMotorDeviceSettings>> coreConfig = new List<SettingsBaseViewModel<IMotorDeviceSettings>>()
            {
                new PhysicalSettingsViewModel(UnitsManager,owner,limitsModel:null),
                new StageSettingsViewModel(UnitsManager,owner),
                new HomingSettingsViewModel(UnitsManager,owner,1, true,false, false,limitsModel:null)
            };

            // For non-overriding hardware, these two sections are appended after homing, so they
            // come last on the Stage / Axis page.
            if (!_overrideSettingsCollection)
            {
                coreConfig.Add(new LimitSwitchesSettingsViewModel(UnitsManager, owner));
                coreConfig.Add(new SoftwareLimitsModesSettingsViewModel(owner));
            }

            configItem = new MotorSettingsPages("Stage / Axis", coreConfig);
            MotorSettingsPages.Add(configItem);

            List<SettingsBaseViewModel<IMotorDeviceSettings>> advancedConfig = new List<SettingsBaseViewModel<IMotorDeviceSettings>>
            {
                new KCubeMMISettingsViewModel(UnitsManager, owner),
                new DriveArraySettingsViewModel(UnitsManager,owner),
            };
            // Overriding hardware gets an Advanced page with only the MMI and drive array
            // sections, plus the PID section when enabled.
            if (!_overrideSettingsCollection)
            {
                advancedConfig.Add(new PowerSettingsViewModel(UnitsManager, owner, showMove: true, showStop: false));
            }

            // When present, the PID encoder section is always the last entry on the Advanced page.
            if (_showPIDEncoder)
            {
                advancedConfig.Add(new PIDLoopEncoderSettingsViewModel(owner));
            }
            configItem = new MotorSettingsPages("Advanced", advancedConfig);
            MotorSettingsPages.Add(configItem);

            configItem = new MotorSettingsPages("Triggering", new List<SettingsBaseViewModel<IMotorDeviceSettings>>() {
                new KCubeTriggerConfigViewModel(UnitsManager, owner, (decimal)0.01,650)
            });
            MotorSettingsPages.Add(configItem);

            // Each call creates new page and section objects, so nothing is shared between calls.
            return MotorSettingsPages;
        }
    }
}
