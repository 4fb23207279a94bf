/*
 * Settings sections for a stage's travel: physical limits, homing, hardware and software limit
 * switches, the software-limit policy, and the real units. Each section's GetSettings hands its
 * block of IMotorDeviceSettings to Load, building one scaled spin box per mm value; the policy
 * section checks its block itself. PutSettings writes values back in mm, and only when the block
 * exists and the section was loaded. DisplayUnitsSettingsViewModel is the section that changes
 * units: its PutSettings pushes the new name and factor into the shared SettingsUnitsManager,
 * which relabels and rescales the registered values of the sections subscribed to it.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings
{
    /// <summary>
    /// Always marked as advanced settings, and every one of its five values is bounded by the
    /// limits model.
    /// </summary>
    public class PhysicalSettingsViewModel : MotorSettingsBaseViewModel
    {
        /// <summary>
        /// Ranges (in mm) a stage allows for its travel, velocity and acceleration.
        /// </summary>
        public class PhysicalSettingsLimits
        {
            /// <summary>
            /// Each Min/Max pair bounds one spin box; for example, MinMaxPosition and
            /// MaxMaxPosition bound MaxPosition. The defaults leave positions unbounded and keep
            /// velocities and acceleration at zero or more.
            /// </summary>
            public decimal MinMinPosition { get; set; } = decimal.MinValue;
            public decimal MaxMinPosition { get; set; } = decimal.MaxValue;
            public decimal MinMaxPosition { get; set; } = decimal.MinValue;
            public decimal MaxMaxPosition { get; set; } = decimal.MaxValue;
            public decimal MinMaxVelocity { get; set; }
            public decimal MaxMaxVelocity { get; set; } = decimal.MaxValue;
            public decimal MinMaxContinuousVelocity { get; set; }
            public decimal MaxMaxContinuousVelocity { get; set; } = decimal.MaxValue;
            public decimal MinMaxAcceleration { get; set; }
            public decimal MaxMaxAcceleration { get; set; } = decimal.MaxValue;
        }

        private readonly PhysicalSettingsLimits _limits;

        public PhysicalSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1, PhysicalSettingsLimits limitsModel = null)
            : base(unitsManager, owner, column, true)
        {
            // _limits is never null after construction; without a model the default ranges apply.
            _limits = limitsModel ?? new PhysicalSettingsLimits();
        }

        public PhysicalSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, PhysicalSettingsLimits limits)
            : this(unitsManager, owner, 1, limits)
        {
        }

        public MMScaledDecimalUpDownViewModel MinPosition { get; private set; }
        public MMScaledDecimalUpDownViewModel MaxPosition { get; private set; }
        public MMScaledDecimalUpDownViewModel MaxVelocity { get; private set; }
        public MMScaledDecimalUpDownViewModel MaxContinuousVelocity { get; private set; }
        public MMScaledDecimalUpDownViewModel MaxAcceleration { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // If Physical is null, Load returns before read, so the five properties keep what an
            // earlier load gave them, which is null on first use.
            Load(deviceSettings, deviceSettings.Physical, settingsLoadType, p =>
            {
                MinPosition = Scaled(p.MinPosUnit, _limits.MinMinPosition, _limits.MaxMinPosition, UnitTypes.Position);
                MaxPosition = Scaled(p.MaxPosUnit, _limits.MinMaxPosition, _limits.MaxMaxPosition, UnitTypes.Position);
                MaxVelocity = Scaled(p.MaxVelUnit, _limits.MinMaxVelocity, _limits.MaxMaxVelocity, UnitTypes.VelocityPosition);
                MaxContinuousVelocity = Scaled(p.MaxContinuousVelUnit, _limits.MinMaxContinuousVelocity, _limits.MaxMaxContinuousVelocity, UnitTypes.VelocityPosition);
                MaxAcceleration = Scaled(p.MaxAccnUnit, _limits.MinMaxAcceleration, _limits.MaxMaxAcceleration, UnitTypes.Acceleration);
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var p = deviceSettings.Physical;
            // MinPosition stands for all five values: read sets them together, so a non-null
            // MinPosition means the section was loaded.
            if (p != null && MinPosition != null)
            {
                // ValueMM writes the value back in mm, whatever units the dialog shows.
                p.MinPosUnit = MinPosition.ValueMM;
                p.MaxPosUnit = MaxPosition.ValueMM;
                p.MaxVelUnit = MaxVelocity.ValueMM;
                p.MaxContinuousVelUnit = MaxContinuousVelocity.ValueMM;
                p.MaxAccnUnit = MaxAcceleration.ValueMM;
            }
        }
    }

    /// <summary>
    /// Edits the home direction, limit switch, velocity and zero offset of the home settings block.
    /// </summary>
    public class HomingSettingsViewModel : MotorSettingsBaseViewModel
    {
        /// <summary>
        /// Bounds for the home velocity only; by default it must be zero or more.
        /// </summary>
        public class PhysicalSettingsLimits
        {
            public decimal MinHomeVelocity { get; set; }
            public decimal MaxHomeVelocity { get; set; } = decimal.MaxValue;
        }

        /// <summary>
        /// When set, the home velocity is still loaded and shown, but PutSettings leaves the
        /// device's value as it was.
        /// </summary>
        private readonly bool _ignoresHomeVelocity;
        private readonly PhysicalSettingsLimits _limits;

        public HomingSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1, bool advancedSettings = false,
            bool ignoresHomeVelocity = false, bool showZeroOffset = false, PhysicalSettingsLimits limitsModel = null)
            : base(unitsManager, owner, column, advancedSettings)
        {
            _ignoresHomeVelocity = ignoresHomeVelocity;
            ShowZeroOffset = showZeroOffset;
            _limits = limitsModel ?? new PhysicalSettingsLimits();
        }

        public bool ShowZeroOffset { get; }

        public HomeSettings.HomeDirection HomeDirection { get; set; }

        public HomeSettings.HomeLimSwitches HomeLimitSwitch { get; set; }

        public MMScaledDecimalUpDownViewModel Velocity { get; private set; }

        public MMScaledDecimalUpDownViewModel ZeroOffset { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            Load(deviceSettings, deviceSettings.Home, settingsLoadType, home =>
            {
                // These two auto-properties raise no change notice of their own; the view learns
                // of them through the all-properties notice that Load raises after read.
                HomeDirection = home.HomeDir;
                HomeLimitSwitch = home.HomeLimitSwitch;
                Velocity = Scaled(home.HomeVel, _limits.MinHomeVelocity, _limits.MaxHomeVelocity, UnitTypes.VelocityPosition);
                // The zero offset can't go below 0, and its units follow the position units.
                ZeroOffset = Scaled(home.HomeZeroOffset, 0, decimal.MaxValue, UnitTypes.Position);
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var home = deviceSettings.Home;
            if (home != null && Velocity != null)
            {
                home.HomeDir = HomeDirection;
                home.HomeLimitSwitch = HomeLimitSwitch;
                if (!_ignoresHomeVelocity)
                {
                    home.HomeVel = Velocity.ValueMM;
                }
                // The zero offset is written only when the section shows it.
                if (ShowZeroOffset)
                {
                    home.HomeZeroOffset = ZeroOffset.ValueMM;
                }
            }
        }
    }

    /// <summary>
    /// Hard-limit actions and soft-limit positions of the limit block, shown as advanced settings.
    /// </summary>
    public class LimitSwitchesSettingsViewModel : MotorSettingsBaseViewModel
    {
        public LimitSwitchesSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1)
            : base(unitsManager, owner, column, true)
        {
        }

        public LimitSettings.LimitSwitchAction ClockwiseHardLimit { get; set; }
        public LimitSettings.LimitSwitchAction CounterClockwiseHardLimit { get; set; }
        public MMScaledDecimalUpDownViewModel ClockwiseSoftLimit { get; private set; }
        public MMScaledDecimalUpDownViewModel CounterClockwiseSoftLimit { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            Load(deviceSettings, deviceSettings.Limit, settingsLoadType, limit =>
            {
                ClockwiseHardLimit = limit.CWHardLimit;
                CounterClockwiseHardLimit = limit.CCWHardLimit;
                // Soft limits accept any decimal and are shown in position units.
                ClockwiseSoftLimit = Scaled(limit.CWSoftLimitUnit, decimal.MinValue, decimal.MaxValue, UnitTypes.Position);
                CounterClockwiseSoftLimit = Scaled(limit.CCWSoftLimitUnit, decimal.MinValue, decimal.MaxValue, UnitTypes.Position);
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var limit = deviceSettings.Limit;
            // ClockwiseSoftLimit marks a completed load, as MinPosition does for the physical
            // section.
            if (limit != null && ClockwiseSoftLimit != null)
            {
                limit.CWHardLimit = ClockwiseHardLimit;
                limit.CCWHardLimit = CounterClockwiseHardLimit;
                limit.CWSoftLimitUnit = ClockwiseSoftLimit.ValueMM;
                limit.CCWSoftLimitUnit = CounterClockwiseSoftLimit.ValueMM;
            }
        }
    }

    /// <summary>
    /// What the motor does when a move would pass a software limit.
    /// </summary>
    public class SoftwareLimitsModesSettingsViewModel : SettingsBaseViewModel<IMotorDeviceSettings>
    {
        private LimitSettings.LimitsSoftwareApproachPolicies _policy;

        public SoftwareLimitsModesSettingsViewModel(IEditableSource owner, int column = 1)
            : base(owner, column, false)
        {
        }

        public LimitSettings.LimitsSoftwareApproachPolicies Policy
        {
            get { return _policy; }
            set { _policy = value; RaisePropertyChanged(() => Policy); MarkAsModified(); }
        }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // Loads without Load, so IsValid comes straight from whether the limit block exists;
            // with no block, Policy keeps its earlier value.
            IsValid = deviceSettings.Limit != null;
            if (!IsValid)
            {
                return;
            }
            base.GetSettings(deviceSettings, settingsLoadType);
            // Policy is assigned through its setter with _updateOwner off, and the flag is
            // restored before ActiveSettings is read from the block.
            _updateOwner = false;
            Policy = deviceSettings.Limit.LimitsSoftwareApproachPolicy;
            _updateOwner = true;
            ActiveSettings = deviceSettings.Limit.IsActiveSettings(settingsLoadType);
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            if (deviceSettings.Limit != null)
            {
                deviceSettings.Limit.LimitsSoftwareApproachPolicy = Policy;
            }
        }
    }

    /// <summary>
    /// The real units a stage is shown in, and their size in mm.
    /// </summary>
    public class DisplayUnitsSettingsViewModel : MotorSettingsBaseViewModel
    {
        private string _realUnits;

        public DisplayUnitsSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1)
            : base(unitsManager, owner, column)
        {
        }

        public string RealUnits
        {
            get { return _realUnits; }
            set { Set(ref _realUnits, value); }
        }

        public DecimalUpDownViewModel MMToRealFactor { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            Load(deviceSettings, deviceSettings.Physical, settingsLoadType, physical =>
            {
                // RealUnits goes through Set during read, while _updateOwner is off.
                RealUnits = physical.RealUnits;
                // The factor box allows 0 and steps by 1 with no unit text;
                // SettingsUnitsManager.Update treats a stored 0 as 1.
                MMToRealFactor = new DecimalUpDownViewModel(_owner, physical.MMToRealFactor, 0, decimal.MaxValue, 1, "");
            });
        }

        /// <summary>
        /// Stores the units, then lets every section rescale to them.
        /// </summary>
        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var physical = deviceSettings.Physical;
            if (physical != null && MMToRealFactor != null)
            {
                // The physical block is written before Update reads it, so the shared manager sees
                // the new name and factor. Example: with "mm" and 1 held, storing "deg" and 2
                // raises one event carrying the Factor, DisplayUnits and Units flags.
                physical.RealUnits = RealUnits;
                physical.MMToRealFactor = MMToRealFactor.Value;
                // Also registers the unit name and factor with the shared
                // Models.Settings.UnitsManager instance.
                Models.Settings.UnitsManager.Instance().AddUnits(RealUnits, MMToRealFactor.Value);
                UnitsManager.Update(physical);
            }
        }
    }
}
