/*
 * Builds the settings pages for the configuration tab of a brushless benchtop motor.
 * BuildPageStructure returns the pages in a fixed order: Moves / Jogs, Rotation, Stage / Axis,
 * Advanced, Advanced - Misc, then Triggering for tuned devices only, then Defaults. The tuned flag
 * chooses between array-based loop view models and single-loop ones, and between LCD move and
 * hardware-triggering settings. The position loop view model is kept in a field so SetParent can
 * later give it a tuner factory. SetParent therefore needs BuildPageStructure to have run first.
 */
using System.Collections.Generic;
using System.Windows;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.Models.Brushless;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings.Triggering;
using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;
using RotationModeLink = Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings.RotationSettingsViewModel.RotationModeLink;


namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels
{
    /// <summary>
    /// View model for the configuration tab of the <see cref="Views.MotorSettingsView"/>
    /// </summary>
    public class ConfigSettingsViewModel : ConfigSettingsBaseViewModel
    {
        #region Fields

        /// <summary>
        /// Passed to the Defaults page, which performs the reset through it.
        /// </summary>
        private readonly IResetStageToDefaultsHandler _resetStageToDefaults;
        /// <summary>
        /// Passed to the position loop view model in either variant.
        /// </summary>
        private readonly IIndexedPIDTunerContent _tunerContent;
        /// <summary>
        /// Decides the layout of the Advanced and Advanced - Misc pages and whether the Triggering
        /// page is added.
        /// </summary>
        private readonly bool _hasTunedSettings;
        /// <summary>
        /// Passed to MotherboardModel.GetPortInfo to get the port info used by the two trigger
        /// selection view models.
        /// </summary>
        private readonly bool _isBBD303Variant;

        /// <summary>
        /// Null until BuildPageStructure assigns it. Each build replaces it, so SetParent acts on
        /// the view model from the latest build.
        /// </summary>
        private BrushlessPositionLoopSettingsBaseViewModel _positionLoopSettings;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceUnitConverter"></param>
        /// <param name="tunerContent"></param>
        /// <param name="resetStageToDefaults">Action for resetting the motor to default settings</param>
        /// <param name="hasTunedSettings">Indicates whether or not the device has tuned settings</param>
        /// <param name="isBBD303Variant">Indicates whether or not the device is a bbd303 variant</param>
        public ConfigSettingsViewModel(DeviceUnitConverter deviceUnitConverter, IIndexedPIDTunerContent tunerContent, IResetStageToDefaultsHandler resetStageToDefaults, bool hasTunedSettings, bool isBBD303Variant)
            : base(deviceUnitConverter)
        {
            _resetStageToDefaults = resetStageToDefaults;
            _tunerContent = tunerContent;
            _hasTunedSettings = hasTunedSettings;
            _isBBD303Variant = isBBD303Variant;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds the structure of the settings pages.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public override List<MotorSettingsPages> BuildPageStructure(IEditableSource owner)
        {
            // link for rotation
            var rmLink = new RotationModeLink();
            // The same rmLink instance goes to the jog view model, the rotation view model and, on
            // tuned devices, the LCD move view model, so all of them share one link object.
            var pages = new List<MotorSettingsPages>();

            var page = new MotorSettingsPages("Moves / Jogs",
                new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                {
                    new DisplayUnitsSettingsViewModel(UnitsManager, owner, 1),
                    new JogSettingsViewModel(UnitsManager, UnitConverter, owner, rmLink, 2),
                    new VelocitySettingsViewModel(UnitsManager, owner, 1),
                    new BacklashSettingsViewModel(UnitsManager, owner, 2)
                });
            pages.Add(page);


            //Rotation Settings
            page = new MotorSettingsPages("Rotation",
                new List<SettingsBaseViewModel<IMotorDeviceSettings>>()
                {
                    new RotationSettingsViewModel(UnitsManager, owner, rmLink, 1),
                });
            pages.Add(page);

            //Stage/Axis Settings
            page = new MotorSettingsPages("Stage / Axis",
                 new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                 {
                     new PhysicalSettingsViewModel(UnitsManager, owner, 1, null),
                     new StageAxisSettingsViewModel(UnitsManager, owner, 2),
                     new HomingSettingsViewModel(UnitsManager, owner, 1, true, false, true, null),
                     new LimitSwitchesSettingsViewModel(UnitsManager, owner, 2),
                     new SoftwareLimitsModesSettingsViewModel(owner, 1)
                 });
            pages.Add(page);

            //Positioner Settings
            if (_hasTunedSettings) // Tuned device
            {
                // On tuned devices the position loop is shown as an array view model. The current
                // loop below is also an array.
                _positionLoopSettings = new BrushlessPositionLoopSettingsArrayViewModel(UnitsManager, owner, _tunerContent, 1);

                // The tuned Advanced page shows current, current throttle and calculated phase
                // inductance for electric output, but not the back EMF constant.
                page = new MotorSettingsPages("Advanced",
                    new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                    {
                        _positionLoopSettings,
                        new BrushlessCurrentLoopSettingsArrayViewModel(UnitsManager, owner, 2),
                        new BrushlessElectricOutputSettingsViewModel(UnitsManager, owner, 2, BrushlessElectricOutputSettingsViewModel.ShowParameterFlags.Current | BrushlessElectricOutputSettingsViewModel.ShowParameterFlags.CurrentThrottle | BrushlessElectricOutputSettingsViewModel.ShowParameterFlags.CalculatedPhaseInductance),
                        new BrushlessTrackSettleSettingsViewModel(UnitsManager, owner, 2),
                    });
            }
            else // Non Tuned Variant
            {
                // On non-tuned devices a single position loop view model uses the default feedback
                // loop type and shows only the integer filter and output limit parameters.
                _positionLoopSettings = new BrushlessPositionLoopSettingsViewModel(UnitsManager, owner, _tunerContent, 1, new DefaultPositionFeedbackLoopType(), BrushlessPositionLoopSettingsViewModel.ShowParameterFlags.IntegerFilter | BrushlessPositionLoopSettingsViewModel.ShowParameterFlags.OutputLimit);

                page = new MotorSettingsPages("Advanced",
                    new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                    {
                        _positionLoopSettings,
                        new BrushlessCurrentLoopSettingsViewModel(UnitsManager, owner, 1, new SettledCurrentFeedbackLoopType(), true),
                        new BrushlessCurrentLoopSettingsViewModel(UnitsManager, owner, 2, new DefaultCurrentFeedbackLoopType(), true),
                        new BrushlessElectricOutputSettingsViewModel(UnitsManager, owner, 2, BrushlessElectricOutputSettingsViewModel.ShowParameterFlags.Current | BrushlessElectricOutputSettingsViewModel.ShowParameterFlags.CurrentThrottle | BrushlessElectricOutputSettingsViewModel.ShowParameterFlags.BackEmfConstant | BrushlessElectricOutputSettingsViewModel.ShowParameterFlags.CalculatedPhaseInductance),
                        new BrushlessTrackSettleSettingsViewModel(UnitsManager, owner, 2),
                    });
            }
            pages.Add(page);

            if (_hasTunedSettings) // Tuned device
            {
                // The tuned variant adds LCD move settings, which also receive the shared rotation
                // link.
                page = new MotorSettingsPages("Advanced - Misc",
                    new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                    {
                        new VelocityProfileSettingsViewModel(UnitsManager, owner, 1),
                        new JoystickSettingsViewModel(UnitsManager, owner, false, 2),
                        new DriveArraySettingsViewModel(UnitsManager, owner, 1),
                        new LCDMoveSettingsViewModel(UnitsManager, UnitConverter, owner, rmLink, 1)
                    });
            }
            else // Non Tuned Variant
            {
                // The non-tuned variant shows hardware triggering settings here instead of LCD
                // move settings.
                page = new MotorSettingsPages("Advanced - Misc",
                    new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                    {
                        new VelocityProfileSettingsViewModel(UnitsManager, owner, 1),
                        new JoystickSettingsViewModel(UnitsManager, owner, false, 2),
                        new HardwareTriggeringSettingsViewModel(UnitsManager, owner, 1),
                        new DriveArraySettingsViewModel(UnitsManager, owner, 1)
                    });
            }
            pages.Add(page);

            //Triggering
            if (_hasTunedSettings)
            {
                var inputChannels = GetDeviceInputTriggerTypes();
                var sourceTypeValues = GetDeviceOutputTriggerTypes();
                page = new MotorSettingsPagesWrapper("Triggering",
                        new List<SettingsBaseViewModel<IDeviceSettingsBase>>
                        {
                            new TriggerSelectionViewModel(UnitsManager, owner, inputChannels,  MotherboardModel.GetPortInfo(_isBBD303Variant), true),
                            new TriggerSelectionViewModel(UnitsManager, owner, sourceTypeValues, MotherboardModel.GetPortInfo(_isBBD303Variant), false)
                        },
                        new List<SettingsBaseViewModel<IMotorDeviceSettings>>(),
                        UnitsManager);
                pages.Add(page);
            }

            // The Defaults page is always added last, for both variants.
            page = new MotorSettingsPages("Defaults",
                 new List<SettingsBaseViewModel<IMotorDeviceSettings>>
                 {
                     new ResetStageToDefaultsViewModel(owner, _resetStageToDefaults, 1)
                 });
            pages.Add(page);
            return pages;
        }

        /// <summary>
        /// Gives the ViewModel access to the parent window, 
        /// Whch is only needed for Tunning
        /// </summary>
        public virtual void SetParent(Window parent)
        {
            // Relies on _positionLoopSettings having been set by BuildPageStructure. The window
            // passed in becomes the parent given to the TunerFactory.
            _positionLoopSettings.TunerFactory = new TunerFactory(parent);
        }

        /// <summary>
        /// The input trigger types are passed as int values because TriggerSelectionViewModel takes
        /// an int array. This list is used only for the tuned Triggering page.
        /// </summary>
        private int[] GetDeviceInputTriggerTypes()
        {
            return new[]
            {
                (int)TriggerTypes.EXTIN,
                (int)TriggerTypes.IN1,
                (int)TriggerTypes.IN2,
                (int)TriggerTypes.IN3,
                (int)TriggerTypes.GPI
            };
        }

        /// <summary>
        /// These are the output source types offered by the second trigger selection view model on
        /// the tuned Triggering page.
        /// </summary>
        private int[] GetDeviceOutputTriggerTypes()
        {
            return new[]
            {
                (int)TriggerSourceTypes.UserDigitalOutput1,
                (int)TriggerSourceTypes.UserDigitalOutput2,
                (int)TriggerSourceTypes.InMotion,
                (int)TriggerSourceTypes.MotorConnDetected,
                (int)TriggerSourceTypes.UserAnalogue,
                (int)TriggerSourceTypes.PositionReached,
                (int)TriggerSourceTypes.UpdateWithoutResponse,
                (int)TriggerSourceTypes.UpdateWithResponse,
                (int)TriggerSourceTypes.PositionTriggerOut,
            };
        }
        #endregion
    }
}
