/*
 * Defines the individual sections of the motor settings dialog, one class per block of the motor
 * settings. Each GetSettings casts the settings to the interface that carries its block and passes
 * that block to Load, together with a callback that builds fresh editor view models from it.
 * PutSettings copies the editor values back, but only when the block exists and the editors were
 * built, which is checked by testing one editor for null. Limits for positions, velocities and
 * accelerations come from the Physical block when there is one, otherwise from the whole decimal
 * range. ConfigSettingsBaseViewModel calls GetSettings on each load and PutSettings only on
 * sections left valid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings
{
    /// <summary>
    /// The stage's drive train: pitch, steps per revolution and gearbox ratio; not shown for
    /// settings read back from the device.
    /// </summary>
    public class StageSettingsViewModel : MotorSettingsBaseViewModel
    {
        /// <summary>
        /// The advanced flag defaults to true here. The base constructor takes the column before
        /// that flag, the reverse of this parameter order.
        /// </summary>
        public StageSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, bool advancedSettings = true, int column = 1)
            : base(unitsManager, owner, column, advancedSettings)
        {
        }

        public DecimalUpDownViewModel Pitch { get; private set; }
        public DecimalUpDownViewModel StepsPerRev { get; private set; }
        public DecimalUpDownViewModel GearboxRatio { get; private set; }

        /// <summary>
        /// When UploadedSettings is true the section is hidden. A page whose only section is this
        /// one then fails the "at least one shown" test in ConfigSettingsBaseViewModel and counts
        /// as invalid.
        /// </summary>
        public override bool DisplaySetting => !UploadedSettings;

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // The block is null when the settings do not implement IPhysicalDeviceSettings. The
            // editors are only ever assigned inside this callback.
            Load(deviceSettings, (deviceSettings as IPhysicalDeviceSettings)?.ThorlabsMotorPhysical, settingsLoadType, physical =>
            {
                // Pitch is bounded from 0 upward and labelled mm. StepsPerRev and GearboxRatio use
                // the editor's own defaults for range and step.
                Pitch = new DecimalUpDownViewModel(_owner, physical.Pitch, 0, decimal.MaxValue, 0.1m, "mm");
                StepsPerRev = new DecimalUpDownViewModel(_owner, physical.StepsPerRev);
                GearboxRatio = new DecimalUpDownViewModel(_owner, physical.GearboxRatio);
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var physical = (deviceSettings as IPhysicalDeviceSettings)?.ThorlabsMotorPhysical;
            // Pitch is only set inside the Load callback together with the other two editors. A
            // null Pitch therefore means nothing was loaded, and nothing is written back.
            if (physical != null && Pitch != null)
            {
                physical.Pitch = Pitch.Value;
                physical.StepsPerRev = StepsPerRev.Value;
                physical.GearboxRatio = GearboxRatio.Value;
            }
        }
    }

    /// <summary>
    /// The four deflection bands of the front panel potentiometer and the velocity of each.
    /// </summary>
    public class PotentiometerSettingsViewModel : MotorSettingsBaseViewModel
    {
        /// <summary>
        /// Both editor lists are built and written back with exactly this many entries, so
        /// Positions and VelocityUnit are indexed from 0 to 3.
        /// </summary>
        private const int Bands = 4;

        public PotentiometerSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1)
            : base(unitsManager, owner, column)
        {
        }

        public List<IntegerUpDownViewModel> Windows { get; private set; }
        public List<MMScaledDecimalUpDownViewModel> Velocities { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // Read before Load so the callback can bound the velocities. A missing Physical block
            // or MaxVelUnit leaves the upper bound at decimal.MaxValue.
            var maxVelocity = deviceSettings.Physical?.MaxVelUnit ?? decimal.MaxValue;
            Load(deviceSettings, (deviceSettings as IPotentiometerDeviceSettings)?.Potentiometer, settingsLoadType, pot =>
            {
                // One integer editor per band, each kept to 0..127. For example, band 2 reads
                // pot.Positions[2].
                Windows = Enumerable.Range(0, Bands).Select(i => Integer(pot.Positions[i], 0, 127)).ToList();
                // Band velocities run from 0 up to the stage's maximum velocity, in the velocity
                // unit type.
                Velocities = Enumerable.Range(0, Bands).Select(i => Scaled(pot.VelocityUnit[i], 0, maxVelocity, UnitTypes.VelocityPosition)).ToList();
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var pot = (deviceSettings as IPotentiometerDeviceSettings)?.Potentiometer;
            if (pot != null && Windows != null)
            {
                // Windows and Velocities are filled in the same callback, so when Windows is
                // non-null both hold four entries and index i matches the same band in each.
                for (int i = 0; i < Bands; i++)
                {
                    pot.Positions[i] = Windows[i].Value;
                    pot.VelocityUnit[i] = Velocities[i].ValueMM;
                }
            }
        }
    }

    /// <summary>
    /// The PID gains of a DC servo loop.
    /// </summary>
    public class ServoSettingsViewModel : MotorSettingsBaseViewModel
    {
        /// <summary>
        /// The advanced flag is always true for the servo section.
        /// </summary>
        public ServoSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1)
            : base(unitsManager, owner, column, true)
        {
        }

        public IntegerUpDownViewModel Proportional { get; private set; }
        public IntegerUpDownViewModel Integral { get; private set; }
        public IntegerUpDownViewModel Derivative { get; private set; }
        public IntegerUpDownViewModel IntegralLimit { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            Load(deviceSettings, (deviceSettings as IDCServoSettings)?.DCServo, settingsLoadType, servo =>
            {
                // Each gain uses the default range of Integer, unlike the explicit bounds the
                // other sections pass.
                Proportional = Integer(servo.DCProp);
                Integral = Integer(servo.DCInt);
                Derivative = Integer(servo.DCDiff);
                IntegralLimit = Integer(servo.DCIntLim);
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var servo = (deviceSettings as IDCServoSettings)?.DCServo;
            // All four editors are built together, so checking Proportional alone is enough to
            // know the others exist.
            if (servo != null && Proportional != null)
            {
                servo.DCProp = Proportional.Value;
                servo.DCInt = Integral.Value;
                servo.DCDiff = Derivative.Value;
                servo.DCIntLim = IntegralLimit.Value;
            }
        }
    }

    /// <summary>
    /// When the front panel LED flashes or lights.
    /// </summary>
    public class IndicatorLEDSettingsViewModel : MotorSettingsBaseViewModel
    {
        /// <summary>
        /// Plain flags with change notification through Set, copied one to one to and from the
        /// NonDevice block.
        /// </summary>
        private bool _flashOnLimitSwitch, _flashOnIdent, _lightWhenMoving;

        public IndicatorLEDSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1)
            : base(unitsManager, owner, column)
        {
        }

        public bool FlashOnLimitSwitch { get { return _flashOnLimitSwitch; } set { Set(ref _flashOnLimitSwitch, value); } }
        public bool FlashOnIdent { get { return _flashOnIdent; } set { Set(ref _flashOnIdent, value); } }
        public bool LightWhenMoving { get { return _lightWhenMoving; } set { Set(ref _lightWhenMoving, value); } }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // NonDevice is read straight off IMotorDeviceSettings, with no interface cast as in
            // the other sections.
            Load(deviceSettings, deviceSettings.NonDevice, settingsLoadType, led =>
            {
                FlashOnLimitSwitch = led.FlashLEDLimitSwitch;
                FlashOnIdent = led.FlashLEDIdent;
                LightWhenMoving = led.IlluminateLEDMove;
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var led = deviceSettings.NonDevice;
            if (led != null)
            {
                led.FlashLEDLimitSwitch = FlashOnLimitSwitch;
                led.FlashLEDIdent = FlashOnIdent;
                led.IlluminateLEDMove = LightWhenMoving;
            }
        }
    }

    /// <summary>
    /// What the front panel buttons do, and the two positions they go to.
    /// </summary>
    public class ButtonSettingsViewModel : MotorSettingsBaseViewModel
    {
        private ButtonSettings.ButtonModes _buttonMode;

        public ButtonSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1)
            : base(unitsManager, owner, column)
        {
        }

        public ButtonSettings.ButtonModes ButtonMode { get { return _buttonMode; } set { Set(ref _buttonMode, value); } }
        public MMScaledDecimalUpDownViewModel Position1 { get; private set; }
        public MMScaledDecimalUpDownViewModel Position2 { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // Captured before Load so the callback can bound both positions to the stage travel.
            // With no Physical block the bounds fall back to the full decimal range.
            var physical = deviceSettings.Physical;
            Load(deviceSettings, (deviceSettings as IButtonDeviceSettings)?.Button, settingsLoadType, button =>
            {
                ButtonMode = button.ButtonMode;
                // For example, a stage with MinPosUnit 0 and MaxPosUnit 25 limits both button
                // positions to 0..25.
                Position1 = Scaled(button.ButtonPosUnit1, physical?.MinPosUnit ?? decimal.MinValue, physical?.MaxPosUnit ?? decimal.MaxValue, UnitTypes.Position);
                Position2 = Scaled(button.ButtonPosUnit2, physical?.MinPosUnit ?? decimal.MinValue, physical?.MaxPosUnit ?? decimal.MaxValue, UnitTypes.Position);
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var button = (deviceSettings as IButtonDeviceSettings)?.Button;
            // Position1 and Position2 are created together, so testing Position1 covers both.
            if (button != null && Position1 != null)
            {
                button.ButtonMode = ButtonMode;
                button.ButtonPosUnit1 = Position1.ValueMM;
                button.ButtonPosUnit2 = Position2.ValueMM;
            }
        }
    }

    /// <summary>
    /// The four velocities of the drive buttons.
    /// </summary>
    public class DriveArraySettingsViewModel : MotorSettingsBaseViewModel
    {
        public DriveArraySettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1)
            : base(unitsManager, owner, column)
        {
        }

        public List<MMScaledDecimalUpDownViewModel> Velocities { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // The upper velocity bound shared by all four drive velocities, decimal.MaxValue when
            // no maximum is known.
            var maxVelocity = deviceSettings.Physical?.MaxVelUnit ?? decimal.MaxValue;
            Load(deviceSettings, deviceSettings.MotorDriveSettingsArray, settingsLoadType, drive =>
            {
                // The order Velocity1..Velocity4 fixes the list index, and PutSettings writes
                // index 0 back to Velocity1 through index 3 to Velocity4.
                Velocities = new[] { drive.Velocity1, drive.Velocity2, drive.Velocity3, drive.Velocity4 }
                    .Select(velocity => Scaled(velocity, 0, maxVelocity, UnitTypes.VelocityPosition)).ToList();
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var drive = deviceSettings.MotorDriveSettingsArray;
            // Velocities is only set in the Load callback, so null means nothing was loaded.
            if (drive != null && Velocities != null)
            {
                drive.Velocity1 = Velocities[0].ValueMM;
                drive.Velocity2 = Velocities[1].ValueMM;
                drive.Velocity3 = Velocities[2].ValueMM;
                drive.Velocity4 = Velocities[3].ValueMM;
            }
        }
    }

    /// <summary>
    /// The bow index of a stepper's S-curve velocity profile (0 is trapezoidal).
    /// </summary>
    public class StepperVelocitySettingsViewModel : MotorSettingsBaseViewModel
    {
        public StepperVelocitySettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1)
            : base(unitsManager, owner, column)
        {
        }

        public IntegerUpDownViewModel BowIndex { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // BowIndex is held as uint in the settings but edited as an int limited to 0..18;
            // PutSettings casts it back to uint.
            Load(deviceSettings, (deviceSettings as IStepperVelocityProfileDeviceSettings)?.StepperVelocityProfile, settingsLoadType,
                profile => BowIndex = Integer((int)profile.BowIndex, 0, 18));
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var profile = (deviceSettings as IStepperVelocityProfileDeviceSettings)?.StepperVelocityProfile;
            if (profile != null && BowIndex != null)
            {
                profile.BowIndex = (uint)BowIndex.Value;
            }
        }
    }

    /// <summary>
    /// The share of full power a stepper uses when moving and at rest.
    /// </summary>
    public class PowerSettingsViewModel : MotorSettingsBaseViewModel
    {
        /// <summary>
        /// showMove and showStop are only stored here. Both power editors are loaded and written
        /// back whatever they say.
        /// </summary>
        public PowerSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1, bool showMove = true, bool showStop = true)
            : base(unitsManager, owner, column)
        {
            ShowMove = showMove;
            ShowStop = showStop;
        }

        public bool ShowMove { get; }
        public bool ShowStop { get; }
        public IntegerUpDownViewModel MovePower { get; private set; }
        public IntegerUpDownViewModel RestPower { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            Load(deviceSettings, deviceSettings.Misc, settingsLoadType, misc =>
            {
                // Both factors are percentages, limited to 0..100.
                MovePower = Integer(misc.MoveFactor, 0, 100, "%");
                RestPower = Integer(misc.RestFactor, 0, 100, "%");
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            // MovePower and RestPower are created together, so one check covers both.
            if (deviceSettings.Misc != null && MovePower != null)
            {
                deviceSettings.Misc.MoveFactor = MovePower.Value;
                deviceSettings.Misc.RestFactor = RestPower.Value;
            }
        }
    }

    /// <summary>
    /// Whether the stage's calibration file is applied, and which file.
    /// </summary>
    public class CalibrationSettingsViewModel : MotorSettingsBaseViewModel
    {
        private bool _enabled;
        private string _path;

        /// <summary>
        /// Unlike the stage section, the caller must always state the advanced flag here.
        /// </summary>
        public CalibrationSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, bool advancedSettings, int column = 1)
            : base(unitsManager, owner, column, advancedSettings)
        {
        }

        public bool Enabled { get { return _enabled; } set { Set(ref _enabled, value); } }
        public string Path { get { return _path; } set { Set(ref _path, value); } }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            Load(deviceSettings, (deviceSettings as ICalibrationDeviceSettings)?.Calibration, settingsLoadType, calibration =>
            {
                Enabled = calibration.Enabled;
                Path = calibration.Path;
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            // The only condition is that the calibration block exists; Enabled and Path are copied
            // as they stand.
            var calibration = (deviceSettings as ICalibrationDeviceSettings)?.Calibration;
            if (calibration != null)
            {
                calibration.Enabled = Enabled;
                calibration.Path = Path;
            }
        }
    }

    /// <summary>
    /// What the trigger input starts and what the trigger output signals, with the move targets.
    /// </summary>
    public class HardwareTriggeringSettingsViewModel : MotorSettingsBaseViewModel
    {
        private HardwareTriggeringSettings.TriggerInputEnable _inputTrigger;
        private HardwareTriggeringSettings.TriggerOutputEnable _outputTrigger;

        public HardwareTriggeringSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1)
            : base(unitsManager, owner, column)
        {
        }

        public HardwareTriggeringSettings.TriggerInputEnable InputTrigger { get { return _inputTrigger; } set { Set(ref _inputTrigger, value); } }
        public HardwareTriggeringSettings.TriggerOutputEnable OutputTrigger { get { return _outputTrigger; } set { Set(ref _outputTrigger, value); } }
        public MMScaledDecimalUpDownViewModel AbsolutePosition { get; private set; }
        public MMScaledDecimalUpDownViewModel RelativeDistance { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            Load(deviceSettings, (deviceSettings as IHardwareTriggeringSettings)?.HardwareTriggering, settingsLoadType, triggering =>
            {
                InputTrigger = triggering.InputTrigger;
                OutputTrigger = triggering.OutputTrigger;
                // Trigger move targets get the full decimal range, not the stage travel that the
                // button and preset positions use.
                AbsolutePosition = Scaled(triggering.MoveAbsolutePosition, decimal.MinValue, decimal.MaxValue, UnitTypes.Position);
                RelativeDistance = Scaled(triggering.MoveRelativeDistance, decimal.MinValue, decimal.MaxValue, UnitTypes.Position);
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var triggering = (deviceSettings as IHardwareTriggeringSettings)?.HardwareTriggering;
            // AbsolutePosition and RelativeDistance are built together, so testing one shows the
            // section was loaded.
            if (triggering != null && AbsolutePosition != null)
            {
                triggering.InputTrigger = InputTrigger;
                triggering.OutputTrigger = OutputTrigger;
                triggering.MoveAbsolutePosition = AbsolutePosition.ValueMM;
                triggering.MoveRelativeDistance = RelativeDistance.ValueMM;
            }
        }
    }

    /// <summary>
    /// The K-Cube's velocity wheel, preset positions and display.
    /// </summary>
    public class KCubeMMISettingsViewModel : MotorSettingsBaseViewModel
    {
        private KCubeMMISettings.KCubeWheelMode _wheelMode;
        private KCubeMMISettings.WheelDirectionTypes _directionSense;

        public KCubeMMISettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1)
            : base(unitsManager, owner, column)
        {
        }

        public KCubeMMISettings.KCubeWheelMode WheelMode { get { return _wheelMode; } set { Set(ref _wheelMode, value); } }
        public KCubeMMISettings.WheelDirectionTypes DirectionSense { get { return _directionSense; } set { Set(ref _directionSense, value); } }
        public MMScaledDecimalUpDownViewModel WheelMaxVelocity { get; private set; }
        public MMScaledDecimalUpDownViewModel WheelAcceleration { get; private set; }
        public MMScaledDecimalUpDownViewModel PresetPosition1 { get; private set; }
        public MMScaledDecimalUpDownViewModel PresetPosition2 { get; private set; }
        public IntegerUpDownViewModel DisplayIntensity { get; private set; }
        public IntegerUpDownViewModel DisplayDimIntensity { get; private set; }
        public IntegerUpDownViewModel DisplayTimeout { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // Captured before Load so the callback can bound velocity, acceleration and presets.
            // Each bound falls back to decimal.MinValue or decimal.MaxValue when Physical is
            // missing.
            var physical = deviceSettings.Physical;
            Load(deviceSettings, (deviceSettings as IKCubeMMISettings)?.MMISettings, settingsLoadType, mmi =>
            {
                WheelMode = mmi.WheelMode;
                DirectionSense = mmi.DirectionSense;
                // Wheel velocity runs from 0 to MaxVelUnit, and wheel acceleration from 0 to
                // MaxAccnUnit.
                WheelMaxVelocity = Scaled(mmi.WheelMaxVelocity, 0, physical?.MaxVelUnit ?? decimal.MaxValue, UnitTypes.VelocityPosition);
                WheelAcceleration = Scaled(mmi.WheelAcceleration, 0, physical?.MaxAccnUnit ?? decimal.MaxValue, UnitTypes.Acceleration);
                // Both presets are kept within MinPosUnit..MaxPosUnit when these are known.
                PresetPosition1 = Scaled(mmi.PresetPosition1, physical?.MinPosUnit ?? decimal.MinValue, physical?.MaxPosUnit ?? decimal.MaxValue, UnitTypes.Position);
                PresetPosition2 = Scaled(mmi.PresetPosition2, physical?.MinPosUnit ?? decimal.MinValue, physical?.MaxPosUnit ?? decimal.MaxValue, UnitTypes.Position);
                // Intensity is a percentage 0..100, dim intensity is 0..10, and the timeout runs
                // from -1 to 480 minutes.
                DisplayIntensity = Integer(mmi.DisplayIntensity, 0, 100, "%");
                DisplayDimIntensity = Integer(mmi.DisplayDimIntensity, 0, 10);
                DisplayTimeout = Integer(mmi.DisplayTimeout, -1, 480, "min");
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var mmi = (deviceSettings as IKCubeMMISettings)?.MMISettings;
            // All seven editors come from one callback, so WheelMaxVelocity stands in for the
            // rest.
            if (mmi != null && WheelMaxVelocity != null)
            {
                mmi.WheelMode = WheelMode;
                mmi.DirectionSense = DirectionSense;
                mmi.WheelMaxVelocity = WheelMaxVelocity.ValueMM;
                mmi.WheelAcceleration = WheelAcceleration.ValueMM;
                mmi.PresetPosition1 = PresetPosition1.ValueMM;
                mmi.PresetPosition2 = PresetPosition2.ValueMM;
                mmi.DisplayIntensity = DisplayIntensity.Value;
                mmi.DisplayDimIntensity = DisplayDimIntensity.Value;
                mmi.DisplayTimeout = DisplayTimeout.Value;
            }
        }
    }

    /// <summary>
    /// The K-Cube trigger moves and the output pulse train; the pulse width keeps to the limits the
    /// device part gives. Hidden where the firmware has no triggering.
    /// </summary>
    public class KCubeTriggerConfigViewModel : MotorSettingsBaseViewModel
    {
        private readonly decimal _minPulseWidth;
        private readonly decimal _maxPulseWidth;
        private readonly bool _triggeringIsAvailable;

        /// <summary>
        /// The pulse width limits come from the caller, not from the settings, and are fixed for
        /// the life of the section.
        /// </summary>
        public KCubeTriggerConfigViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, decimal minPulseWidth, decimal maxPulseWidth, bool triggeringIsAvailable = true, int column = 1)
            : base(unitsManager, owner, column)
        {
            _minPulseWidth = minPulseWidth;
            _maxPulseWidth = maxPulseWidth;
            _triggeringIsAvailable = triggeringIsAvailable;
        }

        /// <summary>
        /// Depends on IsValid, so it is only meaningful after GetSettings;
        /// ConfigSettingsBaseViewModel reads DisplaySetting after loading each item. With
        /// triggering unavailable, the section stays hidden even when its block loaded.
        /// </summary>
        public override bool DisplaySetting => _triggeringIsAvailable && IsValid;

        public MMScaledDecimalUpDownViewModel AbsoluteMovePosition { get; private set; }
        public MMScaledDecimalUpDownViewModel RelativeMovePosition { get; private set; }
        public MMScaledDecimalUpDownViewModel StartPositionFwd { get; private set; }
        public MMScaledDecimalUpDownViewModel StartPositionRev { get; private set; }
        public MMScaledDecimalUpDownViewModel IntervalFwd { get; private set; }
        public MMScaledDecimalUpDownViewModel IntervalRev { get; private set; }
        public IntegerUpDownViewModel PulseCountFwd { get; private set; }
        public IntegerUpDownViewModel PulseCountRev { get; private set; }
        public DecimalUpDownViewModel PulseWidth { get; private set; }
        public IntegerUpDownViewModel CycleCount { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            Load(deviceSettings, (deviceSettings as IKCubeTriggerParamsSettings)?.TriggerParamsSettings, settingsLoadType, trigger =>
            {
                AbsoluteMovePosition = Scaled(trigger.AbsoluteMovePosition, decimal.MinValue, decimal.MaxValue, UnitTypes.Position);
                RelativeMovePosition = Scaled(trigger.RelativeMovePosition, decimal.MinValue, decimal.MaxValue, UnitTypes.Position);
                StartPositionFwd = Scaled(trigger.TriggerStartPositionFwd, decimal.MinValue, decimal.MaxValue, UnitTypes.Position);
                StartPositionRev = Scaled(trigger.TriggerStartPositionRev, decimal.MinValue, decimal.MaxValue, UnitTypes.Position);
                // Intervals start at 0, while start positions may take any decimal value.
                IntervalFwd = Scaled(trigger.TriggerIntervalFwd, 0, decimal.MaxValue, UnitTypes.Position);
                IntervalRev = Scaled(trigger.TriggerIntervalRev, 0, decimal.MaxValue, UnitTypes.Position);
                PulseCountFwd = Integer(trigger.TriggerPulseCountFwd);
                PulseCountRev = Integer(trigger.TriggerPulseCountRev);
                // The pulse width is kept between the constructor's limits, and the minimum is
                // also given as the fourth argument.
                PulseWidth = new DecimalUpDownViewModel(_owner, trigger.TriggerPulseWidth, _minPulseWidth, _maxPulseWidth, _minPulseWidth);
                CycleCount = Integer(trigger.CycleCount);
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var trigger = (deviceSettings as IKCubeTriggerParamsSettings)?.TriggerParamsSettings;
            // PulseWidth is built last in the callback alongside the other nine editors; a null
            // value means none were built.
            if (trigger != null && PulseWidth != null)
            {
                trigger.AbsoluteMovePosition = AbsoluteMovePosition.ValueMM;
                trigger.RelativeMovePosition = RelativeMovePosition.ValueMM;
                trigger.TriggerStartPositionFwd = StartPositionFwd.ValueMM;
                trigger.TriggerStartPositionRev = StartPositionRev.ValueMM;
                trigger.TriggerIntervalFwd = IntervalFwd.ValueMM;
                trigger.TriggerIntervalRev = IntervalRev.ValueMM;
                trigger.TriggerPulseCountFwd = PulseCountFwd.Value;
                trigger.TriggerPulseCountRev = PulseCountRev.Value;
                trigger.TriggerPulseWidth = PulseWidth.Value;
                trigger.CycleCount = CycleCount.Value;
            }
        }
    }

    /// <summary>
    /// The encoder position loop of a stepper.
    /// </summary>
    public class PIDLoopEncoderSettingsViewModel : SettingsBaseViewModel<IMotorDeviceSettings>
    {
        /// <summary>
        /// Derives straight from SettingsBaseViewModel, without the units manager or Load, so its
        /// GetSettings performs the validity, base load and notification steps itself.
        /// </summary>
        private PIDLoopEncoderParameters.LoopModes _loopMode;

        public PIDLoopEncoderSettingsViewModel(IEditableSource owner, int column = 1)
            : base(owner, column, true)
        {
        }

        public PIDLoopEncoderParameters.LoopModes LoopMode
        {
            get { return _loopMode; }
            // Every assignment calls MarkAsModified. GetSettings clears _updateOwner around its
            // own assignment and restores it straight after.
            set { _loopMode = value; RaisePropertyChanged(() => LoopMode); MarkAsModified(); }
        }

        public DecimalUpDownViewModel CalibrationCoefficient { get; private set; }
        public IntegerUpDownViewModel Tolerance { get; private set; }
        public IntegerUpDownViewModel OutputLimit { get; private set; }
        public IntegerUpDownViewModel Proportional { get; private set; }
        public IntegerUpDownViewModel Integral { get; private set; }
        public IntegerUpDownViewModel Derivative { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            var pid = (deviceSettings as IPIDLoopEncoderSettings)?.PIDLoopEncoder;
            // Set before the early return, so an absent encoder loop block leaves the section
            // invalid. ConfigSettingsBaseViewModel then leaves it out of page validity and
            // PutSettings.
            IsValid = pid != null;
            if (pid == null)
            {
                return;
            }
            base.GetSettings(deviceSettings, settingsLoadType);
            // The flag is lowered only for the LoopMode assignment, whose setter calls
            // MarkAsModified, and raised again before the editors are built.
            _updateOwner = false;
            LoopMode = pid.LoopMode;
            _updateOwner = true;
            // The coefficient is bounded from 0 upward with 0.0001 as the fourth argument. The
            // integer editors take their defaults.
            CalibrationCoefficient = new DecimalUpDownViewModel(_owner, pid.EncoderPIDCalibCoeff, 0, decimal.MaxValue, 0.0001m);
            Tolerance = new IntegerUpDownViewModel(_owner, pid.PIDTolerance);
            OutputLimit = new IntegerUpDownViewModel(_owner, pid.PIDOutputLimit);
            Proportional = new IntegerUpDownViewModel(_owner, pid.ProportionalGain);
            Integral = new IntegerUpDownViewModel(_owner, pid.IntegralGain);
            Derivative = new IntegerUpDownViewModel(_owner, pid.DerivativeGain);
            // Whether this block counts as active depends on the load option passed in.
            ActiveSettings = pid.IsActiveSettings(settingsLoadType);
            // An empty property name tells WPF bindings that every property changed. The editors
            // are replaced through setters that raise no notification of their own.
            RaisePropertyChanged(string.Empty);
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var pid = (deviceSettings as IPIDLoopEncoderSettings)?.PIDLoopEncoder;
            // Tolerance stands in for all six editors built in the same pass.
            if (pid != null && Tolerance != null)
            {
                pid.LoopMode = LoopMode;
                pid.EncoderPIDCalibCoeff = CalibrationCoefficient.Value;
                pid.PIDTolerance = Tolerance.Value;
                pid.PIDOutputLimit = OutputLimit.Value;
                pid.ProportionalGain = Proportional.Value;
                pid.IntegralGain = Integral.Value;
                pid.DerivativeGain = Derivative.Value;
            }
        }
    }

    /// <summary>
    /// The joystick's direction and the velocity and acceleration of its two gears.
    /// </summary>
    public class JoystickSettingsViewModel : MotorSettingsBaseViewModel
    {
        private JoystickSettings.DirectionTypes _directionSense;

        public JoystickSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, bool advancedSettings = false, int column = 1)
            : base(unitsManager, owner, column, advancedSettings)
        {
        }

        public JoystickSettings.DirectionTypes DirectionSense { get { return _directionSense; } set { Set(ref _directionSense, value); } }
        public MMScaledDecimalUpDownViewModel HighGearMaxVelocity { get; private set; }
        public MMScaledDecimalUpDownViewModel HighGearAcceleration { get; private set; }
        public MMScaledDecimalUpDownViewModel LowGearMaxVelocity { get; private set; }
        public MMScaledDecimalUpDownViewModel LowGearAcceleration { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // Both bounds are taken once and shared by the two gears. Each falls back to
            // decimal.MaxValue when Physical or the maximum is missing.
            decimal maxVelocity = deviceSettings.Physical?.MaxVelUnit ?? decimal.MaxValue, maxAcceleration = deviceSettings.Physical?.MaxAccnUnit ?? decimal.MaxValue;
            Load(deviceSettings, (deviceSettings as IJoystickDeviceSettings)?.Joystick, settingsLoadType, joystick =>
            {
                DirectionSense = joystick.DirectionSense;
                // For each gear, velocity runs from 0 to the stage maximum velocity and
                // acceleration from 0 to the stage maximum acceleration.
                HighGearMaxVelocity = Scaled(joystick.HighGearMaxVelUnit, 0, maxVelocity, UnitTypes.VelocityPosition);
                HighGearAcceleration = Scaled(joystick.HighGearAccnUnit, 0, maxAcceleration, UnitTypes.Acceleration);
                LowGearMaxVelocity = Scaled(joystick.LowGearMaxVelUnit, 0, maxVelocity, UnitTypes.VelocityPosition);
                LowGearAcceleration = Scaled(joystick.LowGearAccnUnit, 0, maxAcceleration, UnitTypes.Acceleration);
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var joystick = (deviceSettings as IJoystickDeviceSettings)?.Joystick;
            // HighGearMaxVelocity is built with the other three editors, so one check covers all
            // four.
            if (joystick != null && HighGearMaxVelocity != null)
            {
                joystick.DirectionSense = DirectionSense;
                joystick.HighGearMaxVelUnit = HighGearMaxVelocity.ValueMM;
                joystick.HighGearAccnUnit = HighGearAcceleration.ValueMM;
                joystick.LowGearMaxVelUnit = LowGearMaxVelocity.ValueMM;
                joystick.LowGearAccnUnit = LowGearAcceleration.ValueMM;
            }
        }
    }

    /// <summary>
    /// The velocity profile of a brushless motor and the jerk of its S-curve.
    /// </summary>
    public class VelocityProfileSettingsViewModel : MotorSettingsBaseViewModel
    {
        private VelocityProfileSettings.ProfileTypes _profile;

        public VelocityProfileSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1)
            : base(unitsManager, owner, column, true)
        {
        }

        public VelocityProfileSettings.ProfileTypes Profile { get { return _profile; } set { Set(ref _profile, value); } }
        public DecimalUpDownViewModel Jerk { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            Load(deviceSettings, (deviceSettings as IBrushlessVelocityProfileSettings)?.VelocityProfile, settingsLoadType, profile =>
            {
                Profile = profile.Profile;
                // The editor range 0..uint.MaxValue matches the uint that PutSettings casts the
                // value back to.
                Jerk = new DecimalUpDownViewModel(_owner, profile.Jerk, 0, uint.MaxValue);
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var profile = (deviceSettings as IBrushlessVelocityProfileSettings)?.VelocityProfile;
            if (profile != null && Jerk != null)
            {
                profile.Profile = Profile;
                // Cast from the editor's decimal to the uint the profile stores.
                profile.Jerk = (uint)Jerk.Value;
            }
        }
    }

    /// <summary>
    /// What the stage reports of itself: part and serial number, stage and axis IDs and encoder
    /// counts. Read only.
    /// </summary>
    public class StageAxisSettingsViewModel : MotorSettingsBaseViewModel
    {
        public StageAxisSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1)
            : base(unitsManager, owner, column, true)
        {
        }

        /// <summary>
        /// Set only in the Load callback, through private setters with no notification of their
        /// own.
        /// </summary>
        public string PartNumber { get; private set; }
        public int SerialNumber { get; private set; }
        public int StageID { get; private set; }
        public int AxisID { get; private set; }
        public int CountsPerUnit { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            Load(deviceSettings, (deviceSettings as IBrushlessStageAxis)?.StageAxis, settingsLoadType, axis =>
            {
                PartNumber = axis.PartNumber;
                SerialNumber = axis.SerialNumber;
                StageID = axis.StageID;
                AxisID = axis.AxisID;
                CountsPerUnit = axis.CountsPerUnit;
            });
        }

        /// <summary>
        /// Stage identity is only shown, so nothing is written back.
        /// </summary>
        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
        }
    }

    /// <summary>
    /// Puts the stage's parameters back to the factory values through the device part.
    /// </summary>
    public class ResetStageToDefaultsViewModel : SettingsBaseViewModel<IMotorDeviceSettings>
    {
        /// <summary>
        /// May be null, in which case the section is hidden, reports no active reset and its
        /// command does nothing.
        /// </summary>
        private readonly IResetStageToDefaultsHandler _resetStageToDefaultsHandler;
        private ICommand _resetCommand;

        public ResetStageToDefaultsViewModel(IEditableSource owner, IResetStageToDefaultsHandler resetStageToDefaultsHandler, int column = 1)
            : base(owner, column, false)
        {
            _resetStageToDefaultsHandler = resetStageToDefaultsHandler;
        }

        /// <summary>
        /// False whenever no handler was supplied; otherwise the handler's own flag.
        /// </summary>
        public bool ResetStageToDefaultsActive => _resetStageToDefaultsHandler != null && _resetStageToDefaultsHandler.ResetStageToDefaultsActive;

        /// <summary>
        /// Shown only when editing the current settings (set by ConfigSettingsBaseViewModel before
        /// the load) and when a handler exists.
        /// </summary>
        public override bool DisplaySetting => CurrentSettings && _resetStageToDefaultsHandler != null;

        /// <summary>
        /// The command is created on first use and cached. After the reset it raises
        /// ResetStageToDefaultsActive so bound views read the new state.
        /// </summary>
        public ICommand ClickResetStageToDefaultsCommand => _resetCommand ?? (_resetCommand = new RelayCommand(() =>
        {
            _resetStageToDefaultsHandler?.ResetStageToDefaults();
            RaisePropertyChanged(() => ResetStageToDefaultsActive);
        }));

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // The section always reports valid and active, whatever the settings hold, so its page
            // can be valid through it. Its PutSettings writes nothing.
            base.GetSettings(deviceSettings, settingsLoadType);
            IsValid = true;
            ActiveSettings = true;
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
        }
    }
}
