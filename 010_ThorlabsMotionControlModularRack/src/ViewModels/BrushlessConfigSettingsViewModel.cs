/*
 * Builds the ordered list of titled settings pages for a brushless motor device, each page holding
 * settings view models bound to the same editable owner. BuildPageStructure creates every page
 * afresh on each call, and the shape of the Advanced, Advanced - Misc and Triggering pages depends
 * on the _hasTunedSettings flag. BuildPageStructure also stores the position-loop view model in a
 * field, and SetParent later gives that view model a tuner factory, so SetParent only works after
 * BuildPageStructure has run. The two private helpers return the integer trigger codes offered by
 * the input and output trigger selectors.
 */
using Thorlabs.MotionControl.GenericMotorCLI;

namespace Thorlabs.MotionControl.ModularRackUI.ViewModels
{
    using System.Collections.Generic;
    using System.Windows;

    using Thorlabs.MotionControl.DeviceManagerUI.Models.Port;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericMotorUI.Models;
    using Thorlabs.MotionControl.GenericMotorUI.Models.Brushless;
    using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
    using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;
    using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings.Triggering;
    using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;

    /// <summary>
    /// Settings page builder for brushless motors, using the units manager and unit converter from
    /// the base class for every view model it creates.
    /// </summary>
    public class BrushlessConfigSettingsViewModel : ConfigSettingsBaseViewModel
    {
        // Fields
        private BrushlessPositionLoopSettingsBaseViewModel _positionLoopSettings;
        /// <summary>
        /// PID tuner content handed to the position-loop view model, which receives it through an
        /// as-cast to IPIDTunerContentBase, so content that does not implement that interface
        /// arrives as null.
        /// </summary>
        private readonly IIndexedPIDTunerContent _tunerContent;
        /// <summary>
        /// Handler passed unchanged to the view model on the Defaults page.
        /// </summary>
        private readonly IResetStageToDefaultsHandler _resetStageToDefaults;
        /// <summary>
        /// Chooses between the two variants of the Advanced, Advanced - Misc and Triggering pages;
        /// it is set to true here and cannot change afterwards because it is readonly.
        /// </summary>
        private readonly bool _hasTunedSettings = true;

        // Constructors
        public BrushlessConfigSettingsViewModel(DeviceUnitConverter deviceUnitConverter, IIndexedPIDTunerContent tunerContent, IResetStageToDefaultsHandler resetStageToDefaults)
            : base(deviceUnitConverter)
        {
            // Both dependencies are only stored here and are first used in BuildPageStructure.
            _tunerContent = tunerContent;
            _resetStageToDefaults = resetStageToDefaults;
        }

        // Methods
        public override List<MotorSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            // One link instance is given to both the jog and the rotation view models, so the two
            // share the same rotation-mode state.
            RotationSettingsViewModel.RotationModeLink link = new RotationSettingsViewModel.RotationModeLink();
            // Pages appear in the order they are added, running from Moves / Jogs to Defaults.
            List<MotorSettingsPages> pages = new List<MotorSettingsPages>();

            // Moves/Jogs
            const int motorPageOrdinal = 1;

            // The last ordinal argument alternates between motorPageOrdinal and motorPageOrdinal +
            // 1, giving the values 1 and 2, while the velocity view model gets 1 and a false flag.
            MotorSettingsPages moves = new MotorSettingsPages("Moves / Jogs", new List<SettingsBaseViewModel<GenericMotorCLI.Settings.IMotorDeviceSettings>>
            {
                new DisplayUnitsSettingsViewModel(base.UnitsManager, owner, motorPageOrdinal), 
                new JogSettingsViewModel(base.UnitsManager, base.UnitConverter, owner, link, motorPageOrdinal + 1, false),
                new VelocitySettingsViewModel(base.UnitsManager, owner, motorPageOrdinal, false),  
                new BacklashSettingsViewModel(base.UnitsManager, owner, motorPageOrdinal + 1)
            });
            // The Rotation page comes next and takes the same link that the jog view model
            // received above.
            pages.Add(moves);

            // Rotation
            MotorSettingsPages rotation = new MotorSettingsPages("Rotation", new List<SettingsBaseViewModel<GenericMotorCLI.Settings.IMotorDeviceSettings>>
            {
                new RotationSettingsViewModel(base.UnitsManager, owner, link, motorPageOrdinal)
            });
            // The Stage / Axis page passes null as the final argument to the physical and homing
            // view models.
            pages.Add(rotation);

            // Stage/Axis
            MotorSettingsPages stageAxis = new MotorSettingsPages("Stage / Axis", new List<SettingsBaseViewModel<GenericMotorCLI.Settings.IMotorDeviceSettings>>
            {
                new PhysicalSettingsViewModel(base.UnitsManager, owner, motorPageOrdinal, null), 
                new StageAxisSettingsViewModel(base.UnitsManager, owner, motorPageOrdinal + 1), 
                new HomingSettingsViewModel(base.UnitsManager, owner, motorPageOrdinal, true, false, true, null), 
                new LimitSwitchesSettingsViewModel(base.UnitsManager, owner, motorPageOrdinal + 1), 
                new SoftwareLimitsModesSettingsViewModel(owner, motorPageOrdinal)
            });
            // The Advanced page is built in one of two forms, and either form assigns
            // _positionLoopSettings so that SetParent can reach it later.
            pages.Add(stageAxis);

            // Advanced
            if (_hasTunedSettings)
            {
                // Tuned form: an array-style position-loop view model is paired with an
                // array-style current-loop view model, and the electric-output view model shows
                // three parameters.
                _positionLoopSettings = new BrushlessPositionLoopSettingsArrayViewModel(base.UnitsManager, owner, _tunerContent as IPIDTunerContentBase, motorPageOrdinal);
                MotorSettingsPages advanced = new MotorSettingsPages("Advanced", new List<SettingsBaseViewModel<GenericMotorCLI.Settings.IMotorDeviceSettings>>
                {
                    _positionLoopSettings,
                    new BrushlessCurrentLoopSettingsArrayViewModel(base.UnitsManager, owner, motorPageOrdinal + 1, false),
                    new BrushlessElectricOutputSettingsViewModel(base.UnitsManager, owner, motorPageOrdinal + 1, BrushlessElectricOutputSettingsViewModel.ShowParameterFlags.SupplyVoltage | BrushlessElectricOutputSettingsViewModel.ShowParameterFlags.RegeneratingBrakeVoltage | BrushlessElectricOutputSettingsViewModel.ShowParameterFlags.RegeneratingBrakeEnabled),
                    new BrushlessTrackSettleSettingsViewModel(base.UnitsManager, owner, motorPageOrdinal + 1)
                });
                pages.Add(advanced);
            }
            else
            {
                // Untuned form: a single position-loop view model uses a default feedback loop
                // type and shows only threshold and limit parameters, followed by separate settled
                // and default current-loop view models. Here the electric-output view model also
                // shows the current-loop supply voltage.
                _positionLoopSettings = new BrushlessPositionLoopSettingsViewModel(base.UnitsManager, owner, _tunerContent as IPIDTunerContentBase, motorPageOrdinal, new DefaultPositionFeedbackLoopType(), BrushlessPositionLoopSettingsViewModel.ShowParameterFlags.ThresholdParameters | BrushlessPositionLoopSettingsViewModel.ShowParameterFlags.Limits);
                MotorSettingsPages advanced = new MotorSettingsPages("Advanced", new List<SettingsBaseViewModel<GenericMotorCLI.Settings.IMotorDeviceSettings>>
                {
                    _positionLoopSettings,
                    new BrushlessCurrentLoopSettingsViewModel(base.UnitsManager, owner, motorPageOrdinal, new SettledCurrentFeedbackLoopType(), true),
                    new BrushlessCurrentLoopSettingsViewModel(base.UnitsManager, owner, motorPageOrdinal + 1, new DefaultCurrentFeedbackLoopType(), true),
                    new BrushlessElectricOutputSettingsViewModel(base.UnitsManager, owner, motorPageOrdinal + 1, BrushlessElectricOutputSettingsViewModel.ShowParameterFlags.SupplyVoltage | BrushlessElectricOutputSettingsViewModel.ShowParameterFlags.RegeneratingBrakeVoltage | BrushlessElectricOutputSettingsViewModel.ShowParameterFlags.RegeneratingBrakeEnabled | BrushlessElectricOutputSettingsViewModel.ShowParameterFlags.CurrentLoopSupplyVoltage),
                    new BrushlessTrackSettleSettingsViewModel(base.UnitsManager, owner, motorPageOrdinal + 1)
                });
                // Both forms of the Advanced page end with the same track-settle view model.
                pages.Add(advanced);
            }

            // Advanced - Misc
            if (_hasTunedSettings)
            {
                // Tuned form leaves out hardware triggering, because triggering gets its own
                // Triggering page further down.
                MotorSettingsPages miscellaneous = new MotorSettingsPages("Advanced - Misc", new List<SettingsBaseViewModel<GenericMotorCLI.Settings.IMotorDeviceSettings>>
                {
                    new VelocityProfileSettingsViewModel(base.UnitsManager, owner, motorPageOrdinal), 
                    new JoystickSettingsViewModel(base.UnitsManager, owner, false, motorPageOrdinal + 1),
                    new DriveArraySettingsViewModel(base.UnitsManager, owner, motorPageOrdinal)
                });
                pages.Add(miscellaneous);
            }
            else
            {
                // Untuned form puts the hardware-triggering view model on this page, between the
                // joystick and drive-array view models, since no separate Triggering page is added
                // in this case.
                MotorSettingsPages miscellaneous = new MotorSettingsPages("Advanced - Misc", new List<SettingsBaseViewModel<GenericMotorCLI.Settings.IMotorDeviceSettings>>
                {
                    new VelocityProfileSettingsViewModel(base.UnitsManager, owner, motorPageOrdinal), 
                    new JoystickSettingsViewModel(base.UnitsManager, owner, false, motorPageOrdinal + 1),
                    new HardwareTriggeringSettingsViewModel(base.UnitsManager, owner, motorPageOrdinal),
                    new DriveArraySettingsViewModel(base.UnitsManager, owner, motorPageOrdinal)
                });
                pages.Add(miscellaneous);
            }

            // Triggering
            if (_hasTunedSettings)
            {
                // The integer codes limit which trigger types each selector offers.
                int[] triggerInputTypes = GetDeviceInputTriggerTypes();
                int[] triggerOutputTypes = GetDeviceOutputTriggerTypes();
                // Two BNC ports, numbered 1 and 2, each of which can be set as a general-purpose
                // digital input, a general-purpose digital output or an interlock.
                List<PortInformation> ports = new List<PortInformation>
                {
                    new PortInformation(001, "BNC1", new List<DeviceManagerCLI.IOConfig.PortModeTypes>
                    {
                        DeviceManagerCLI.IOConfig.PortModeTypes.GeneralPurposeDigitalInput, 
                        DeviceManagerCLI.IOConfig.PortModeTypes.GeneralPurposeDigitalOutput, 
                        DeviceManagerCLI.IOConfig.PortModeTypes.Interlock
                    }), 
                    new PortInformation(002, "BNC2", new List<DeviceManagerCLI.IOConfig.PortModeTypes>
                    {
                        DeviceManagerCLI.IOConfig.PortModeTypes.GeneralPurposeDigitalInput, 
                        DeviceManagerCLI.IOConfig.PortModeTypes.GeneralPurposeDigitalOutput, 
                        DeviceManagerCLI.IOConfig.PortModeTypes.Interlock
                    })
                };
                // The wrapper holds view models typed on device-level settings
                // (IDeviceSettingsBase) and is given an empty motor-settings list. Its two
                // selectors share the port list, and their boolean pair is swapped (true,false
                // versus false,true), one taking the input codes and the other the output codes.
                MotorSettingsPages settingsWrapper = new MotorSettingsPagesWrapper("Triggering", new List<SettingsBaseViewModel<DeviceManagerCLI.IDeviceSettingsBase>>
                {
                    new TriggerSelectionViewModel(base.UnitsManager, owner, triggerInputTypes, ports, true, false),
                    new TriggerSelectionViewModel(base.UnitsManager, owner, triggerOutputTypes, ports, false, true)
                }, new List<SettingsBaseViewModel<GenericMotorCLI.Settings.IMotorDeviceSettings>>(), base.UnitsManager);
                pages.Add(settingsWrapper);
            }

            // Defaults
            MotorSettingsPages defaults = new MotorSettingsPages("Defaults", new List<SettingsBaseViewModel<GenericMotorCLI.Settings.IMotorDeviceSettings>>
            {
                new ResetStageToDefaultsViewModel(owner, _resetStageToDefaults, motorPageOrdinal)
            });
            // Defaults is always the last page, whatever the flag's value.
            pages.Add(defaults);

            // The returned list is new on every call, and the previous one is not reused.
            return pages;
        }

        /// <summary>
        /// Sets the parent window used by the tuner.
        /// </summary>
        /// <param name="parent">The parent window.</param>
        public virtual void SetParent(Window parent)
        {
            // Throws NullReferenceException if BuildPageStructure has not run yet, because
            // _positionLoopSettings is only assigned there. After the pages are rebuilt, the field
            // points to a new view model, so this must be called again to give that one a factory.
            _positionLoopSettings.TunerFactory = new TunerFactory(parent);
        }

        /// <summary>
        /// Gets the device input trigger types.
        /// </summary>
        private int[] GetDeviceInputTriggerTypes()
        {
            // Five input trigger codes, from Off through external multi-shot, cast from the enum
            // to int.
            return new []
            {
                (int)DeviceTriggerPort.TriggerTypes.TriggerTypeOff, 
                (int)DeviceTriggerPort.TriggerTypes.TriggerTypeSoftwareSingleShot, 
                (int)DeviceTriggerPort.TriggerTypes.TriggerTypeSoftwareMultiShot, 
                (int)DeviceTriggerPort.TriggerTypes.TriggerTypeExternalSingleShot, 
                (int)DeviceTriggerPort.TriggerTypes.TriggerTypeExternalMultiShot
            };
        }

        /// <summary>
        /// Gets the device output trigger types.
        /// </summary>
        private int[] GetDeviceOutputTriggerTypes()
        {
            // Nine output trigger codes in this order, starting with Disabled and ending with
            // RunEnd.
            return new []
            {
                (int)DeviceTriggerPort.OutputTriggerTypes.OutputTriggerTypeDisabled, 
                (int)DeviceTriggerPort.OutputTriggerTypes.OutputTriggerTypeStart, 
                (int)DeviceTriggerPort.OutputTriggerTypes.OutputTriggerTypeInMotion, 
                (int)DeviceTriggerPort.OutputTriggerTypes.OutputTriggerTypeInPosition, 
                (int)DeviceTriggerPort.OutputTriggerTypes.OutputTriggerTypeKST101OutsidePositionWindow, 
                (int)DeviceTriggerPort.OutputTriggerTypes.OutputTriggerTypeForwardLimit, 
                (int)DeviceTriggerPort.OutputTriggerTypes.OutputTriggerTypeBackwardLimit, 
                (int)DeviceTriggerPort.OutputTriggerTypes.OutputTriggerTypeStop, 
                (int)DeviceTriggerPort.OutputTriggerTypes.OutputTriggerTypeRunEnd
            };
        }
    }
}
