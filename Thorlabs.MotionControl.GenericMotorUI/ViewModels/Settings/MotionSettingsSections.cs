/*
 * Defines the jog, velocity, backlash and rotation settings sections. Each copies one group of
 * motor device settings into up/down boxes on GetSettings and writes the boxes' mm values back on
 * PutSettings. Loading goes through the base Load with a callback that builds the boxes via
 * Scaled. Box limits come from the device's physical settings, or decimal.MaxValue when those are
 * absent. A RotationModeLink shared by the rotation and jog sections carries the rotation mode, so
 * the jog step limit can depend on it. The link's mode must be set before jog GetSettings runs for
 * it to count.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings
{
    public class JogSettingsViewModel : MotorSettingsBaseViewModel
    {
        /// <summary>
        /// Optional. When null, the jog step is bounded only by the physical travel range, if there
        /// is one.
        /// </summary>
        private readonly RotationSettingsViewModel.RotationModeLink _rotationModeLink;

        public JogSettingsViewModel(SettingsUnitsManager unitsManager, DeviceUnitConverter unitConverter, IEditableSource owner,
            RotationSettingsViewModel.RotationModeLink rotationModeLink = null, int column = 1, bool advancedSettings = false)
            : base(unitsManager, owner, column, advancedSettings)
        {
            UnitConverter = unitConverter;
            _rotationModeLink = rotationModeLink;
        }

        public DeviceUnitConverter UnitConverter { get; }

        public MMScaledDecimalUpDownViewModel StepSize { get; private set; }
        public MMScaledDecimalUpDownViewModel MaxVelocity { get; private set; }
        public MMScaledDecimalUpDownViewModel Acceleration { get; private set; }

        /// <summary>
        /// A rotation stage in a wrapping mode jogs without the travel limit.
        /// </summary>
        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            var physical = deviceSettings.Physical;
            Load(deviceSettings, deviceSettings.Jog, settingsLoadType, jog =>
            {
                // The link is read only here, so a later mode change does not rescale StepSize
                // until GetSettings runs again. For example, with MinPosUnit 0 and MaxPosUnit 25
                // on a linear stage, maxStep is 25. A rotational mode or missing physical settings
                // gives no upper bound.
                decimal maxStep = physical == null || (_rotationModeLink != null && _rotationModeLink.IsRotational) ? decimal.MaxValue : physical.MaxPosUnit - physical.MinPosUnit;
                StepSize = Scaled(jog.JogStepSize, 0, maxStep, UnitTypes.Position);
                MaxVelocity = Scaled(jog.JogMaxVel, 0, physical?.MaxVelUnit ?? decimal.MaxValue, UnitTypes.VelocityPosition);
                Acceleration = Scaled(jog.JogAccn, 0, physical?.MaxAccnUnit ?? decimal.MaxValue, UnitTypes.Acceleration);
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var jog = deviceSettings.Jog;
            // The three boxes are assigned together in the GetSettings callback, so StepSize being
            // non-null stands in for all three. Before any load, nothing is written.
            if (jog != null && StepSize != null)
            {
                // ValueMM undoes the display factor. With factor 1000, a box showing 2500 writes
                // back 2.5.
                jog.JogStepSize = StepSize.ValueMM;
                jog.JogMaxVel = MaxVelocity.ValueMM;
                jog.JogAccn = Acceleration.ValueMM;
            }
        }
    }

    public class VelocitySettingsViewModel : MotorSettingsBaseViewModel
    {
        public VelocitySettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1, bool isBrushlessMotor = false)
            : base(unitsManager, owner, column, false)
        {
        }

        public MMScaledDecimalUpDownViewModel MaxVelocity { get; private set; }
        public MMScaledDecimalUpDownViewModel Acceleration { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            var physical = deviceSettings.Physical;
            // Velocity limits come from the control group's default values rather than the jog
            // group, but are capped by the same physical maxima as jog.
            Load(deviceSettings, deviceSettings.Control, settingsLoadType, control =>
            {
                MaxVelocity = Scaled(control.DefMaxVel, 0, physical?.MaxVelUnit ?? decimal.MaxValue, UnitTypes.VelocityPosition);
                Acceleration = Scaled(control.DefAccn, 0, physical?.MaxAccnUnit ?? decimal.MaxValue, UnitTypes.Acceleration);
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            // MaxVelocity and Acceleration are built in the same callback, so checking one guards
            // both writes.
            if (deviceSettings.Control != null && MaxVelocity != null)
            {
                deviceSettings.Control.DefMaxVel = MaxVelocity.ValueMM;
                deviceSettings.Control.DefAccn = Acceleration.ValueMM;
            }
        }
    }

    public class BacklashSettingsViewModel : MotorSettingsBaseViewModel
    {
        public BacklashSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1)
            : base(unitsManager, owner, column, false)
        {
        }

        public MMScaledDecimalUpDownViewModel Backlash { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // Backlash has no upper bound from the physical settings, only the lower bound of 0.
            Load(deviceSettings, deviceSettings.Misc, settingsLoadType, misc => Backlash = Scaled(misc.BacklashDistUnit, 0, decimal.MaxValue, UnitTypes.Position));
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            // Nothing is written if the misc group is absent or the section was never loaded.
            if (deviceSettings.Misc != null && Backlash != null)
            {
                deviceSettings.Misc.BacklashDistUnit = Backlash.ValueMM;
            }
        }
    }

    public class RotationSettingsViewModel : MotorSettingsBaseViewModel
    {
        /// <summary>
        /// Shares the rotation mode between the rotation section and the sections that depend on it.
        /// </summary>
        public class RotationModeLink
        {
            /// <summary>
            /// The default value is the first enum member until a section sets Mode.
            /// </summary>
            private RotationSettings.RotationModes _mode;

            public event EventHandler<RotationSettings.RotationModes> ModeChanged;

            public RotationSettings.RotationModes Mode
            {
                get { return _mode; }
                // Raises ModeChanged on every assignment, even when the value is unchanged.
                // Listeners must tolerate repeats.
                set
                {
                    _mode = value;
                    ModeChanged?.Invoke(this, value);
                }
            }

            /// <summary>
            /// Every mode other than LinearRange counts as rotational, and that lifts the jog step
            /// limit.
            /// </summary>
            public bool IsRotational => _mode != RotationSettings.RotationModes.LinearRange;
        }

        private readonly RotationModeLink _rotationModeLink;
        private RotationSettings.RotationModes _rotationMode;
        private RotationSettings.RotationDirections _rotationDirection;

        public RotationSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, RotationModeLink rotationModeLink = null, int column = 1)
            : base(unitsManager, owner, column)
        {
            _rotationModeLink = rotationModeLink;
        }

        public RotationSettings.RotationModes RotationMode
        {
            get { return _rotationMode; }
            set
            {
                // The link is updated on every set, including the one made while loading. Other
                // sections therefore see the device's loaded mode as well as user edits.
                Set(ref _rotationMode, value);
                if (_rotationModeLink != null)
                {
                    _rotationModeLink.Mode = value;
                }
            }
        }

        public RotationSettings.RotationDirections RotationDirection
        {
            get { return _rotationDirection; }
            set { Set(ref _rotationDirection, value); }
        }

        /// <summary>
        /// Visibility follows the base IsValid rather than a fixed flag.
        /// </summary>
        public override bool DisplaySetting => IsValid;

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // For a device whose settings are not IRotationalDeviceSettings, the cast yields null.
            // Load then receives no rotation settings for this section.
            Load(deviceSettings, (deviceSettings as IRotationalDeviceSettings)?.Rotation, settingsLoadType, rotation =>
            {
                RotationMode = rotation.RotationMode;
                RotationDirection = rotation.RotationDirection;
            });
        }

        /// <summary>
        /// Writes mode and direction only for rotational devices. For any other device the
        /// section's values are dropped.
        /// </summary>
        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var rotation = (deviceSettings as IRotationalDeviceSettings)?.Rotation;
            if (rotation != null)
            {
                rotation.RotationMode = RotationMode;
                rotation.RotationDirection = RotationDirection;
            }
        }
    }
}
