/*
 * Defines settings sections for piezo and strain gauge cubes, each derived from
 * DeviceSettingsSectionBase, choosing a settings use type in its base call and overriding
 * PropertyList to pair display names with values. The force calibration and trigger sections keep
 * a pointer to a native data block taken from the item given to their constructors. Their
 * properties therefore read and write native fields in place, converting between enums, bools,
 * decimals and the native integer fields. The PID criteria and gain arrays instead hold managed
 * lists that callers read with GetData and replace with SetData, and the interfaces expose these
 * arrays and the travel range section.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericPiezoCLI.Settings
{
    /// <summary>
    /// Settings sections that only some piezo and strain gauge cubes have; their devices fill them in.
    /// </summary>
    public unsafe class ForceCalibrationSettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// Taken from pSettings-&gt;pData once; the native block must outlive this object, since
        /// both properties work on it in place.
        /// </summary>
        private readonly GenericPiezo.CForceCalibrationSettingsItem.CForceCalibrationSettings* _pData;

        public ForceCalibrationSettings(GenericPiezo.CForceCalibrationSettingsItem* pSettings)
            : base(SettingsUseType.OnlyUseFileSettings)
        {
            _pData = pSettings->pData;
        }

        /// <summary>The force calibration factor.</summary>
        public decimal ForceCalib
        {
            get { return _pData->forceCalib; }
            set { _pData->forceCalib = value; }
        }

        public bool ForceEnabled
        {
            // Any nonzero native value reads as true, so a stored 2 reads true and is stored as 1
            // if written back.
            get { return _pData->forceEnabled != 0; }
            set { _pData->forceEnabled = (short)(value ? 1 : 0); }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // Values go in boxed as decimal and bool rather than as preformatted text.
            return new Dictionary<string, object> { { "Force Calibration", ForceCalib }, { "Force Enabled", ForceEnabled } };
        }
    }

    /// <summary>One PID selection criteria: which gain set applies, its priority and its target error window.</summary>
    public class PIDCriteriaParams
    {
        public PIDCriteriaParams(byte criteriaId, ushort pidConstIndex, ushort priority, ushort targetErrorWindow)
        {
            CriteriaId = criteriaId;
            PIDConstIndex = pidConstIndex;
            Priority = priority;
            TargetErrorWindow = targetErrorWindow;
        }

        /// <summary>
        /// Becomes the display key in PIDCriteriaSettingsArray.PropertyList, so entries that share
        /// an id show as one line there.
        /// </summary>
        public byte CriteriaId { get; set; }

        public ushort PIDConstIndex { get; set; }

        public ushort Priority { get; set; }

        public ushort TargetErrorWindow { get; set; }
    }

    /// <summary>The device's array of PID selection criteria.</summary>
    public class PIDCriteriaSettingsArray : DeviceSettingsSectionBase
    {
        /// <summary>
        /// Starts empty, so PropertyList gives an empty dictionary until SetData supplies entries.
        /// </summary>
        private List<PIDCriteriaParams> _criteria = new List<PIDCriteriaParams>();

        public PIDCriteriaSettingsArray()
            : base(SettingsUseType.UseEitherSettings)
        {
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so edits made through it change what
        /// PropertyList later shows.
        /// </summary>
        public List<PIDCriteriaParams> GetData()
        {
            return _criteria;
        }

        /// <summary>
        /// Keeps the caller's list by reference in place of the old one; it must not be null, since
        /// PropertyList enumerates it.
        /// </summary>
        public void SetData(List<PIDCriteriaParams> criteria)
        {
            _criteria = criteria;
        }

        public override Dictionary<string, object> PropertyList()
        {
            Dictionary<string, object> list = new Dictionary<string, object>();
            foreach (PIDCriteriaParams criteria in _criteria)
            {
                // The indexer lets a repeated CriteriaId overwrite the earlier entry where Add
                // would throw. For example, id 3 with PID 1, priority 2 and window 50 gives the
                // key "Criteria 3" with the value "PID 1 Priority 2 Window 50".
                list["Criteria " + criteria.CriteriaId] = string.Format("PID {0} Priority {1} Window {2}", criteria.PIDConstIndex, criteria.Priority, criteria.TargetErrorWindow);
            }
            return list;
        }
    }

    public interface IPIDCriteriaArraySettings
    {
        PIDCriteriaSettingsArray PIDCriteriaArray { get; }
    }

    /// <summary>
    /// The strain gauge cube's front panel: the display part of the piezo cube's block.
    /// </summary>
    public unsafe class KCubeMMISettingsStrainGauge : KCubeMMISettings
    {
        /// <summary>
        /// Adds nothing to KCubeMMISettings; the pointer passes to the base unchanged.
        /// </summary>
        public KCubeMMISettingsStrainGauge(GenericPiezo.CKCubeMMISettingsItem* pSettings)
            : base(pSettings)
        {
        }
    }

    /// <summary>
    /// The two trigger ports of a strain gauge cube, and the limits and smoothing its limit outputs use.
    /// </summary>
    public unsafe class KCubeTriggerConfigSettingsStrainGauge : DeviceSettingsSectionBase
    {
        /// <summary>
        /// Same native block type as KCubeTriggerConfigSettings, but here the mode codes are read
        /// with limit meanings, and the limit and smoothing fields are exposed as well.
        /// </summary>
        private readonly GenericPiezo.CKCubeTriggerConfigSettingsItem.CKCubeTriggerConfigSettings* _pData;

        /// <summary>
        /// Codes 0x0b to 0x10 select limit comparisons. The later members are aliases with the same
        /// values and labels, so either name compares equal to a value read back. A native code
        /// outside these values still casts without error but matches no named member.
        /// </summary>
        public enum TriggerPortMode : short
        {
            [StringValue("Disabled")]
            Off = 0x00,
            [StringValue("Input")]
            GPI = 0x01,
            [StringValue("Output")]
            GPO = 0x0a,
            [StringValue("Less than lower limit")]
            SGChanSoftwareIntervalRange = 0x0b,
            [StringValue("More than lower limit")]
            SGChanIntervalAutoResetRange = 0x0c,
            [StringValue("Less than upper limit")]
            SGChanSoftwareMaximumLimit = 0x0d,
            [StringValue("More than upper limit")]
            SGChanMaximumLimitAutoResetting = 0x0e,
            [StringValue("Between limits")]
            SGChanIntervalProtection_ChanElement_Laser_HiZTol = 0x0f,
            [StringValue("Outside limits")]
            SGChanIntervalToleranceRange = 0x10,
            [StringValue("Disabled")]
            Disabled = Off,
            [StringValue("Less than lower limit")]
            PositionBelowLowerLimit = SGChanSoftwareIntervalRange,
            [StringValue("More than lower limit")]
            PositionAboveLowerLimit = SGChanIntervalAutoResetRange,
            [StringValue("Less than upper limit")]
            PositionBelowUpperLimit = SGChanSoftwareMaximumLimit,
            [StringValue("More than upper limit")]
            PositionAboveUpperLimit = SGChanMaximumLimitAutoResetting,
            [StringValue("Between limits")]
            InsideLimits = SGChanIntervalProtection_ChanElement_Laser_HiZTol,
            [StringValue("Outside limits")]
            OutsideLimits = SGChanIntervalToleranceRange,
        }

        public enum TriggerPolarity : short
        {
            [StringValue("Active High")]
            ActiveHigh = 0x01,
            [StringValue("Active Low")]
            ActiveLow = 0x02,
        }

        public KCubeTriggerConfigSettingsStrainGauge(GenericPiezo.CKCubeTriggerConfigSettingsItem* pSettings)
            : base(SettingsUseType.UseEitherSettings)
        {
            _pData = pSettings->pData;
        }

        /// <summary>
        /// Casts the native short straight to the enum with no range check; setting stores the
        /// member's numeric code, so InsideLimits stores 0x0f.
        /// </summary>
        public TriggerPortMode Trigger1Mode
        {
            get { return (TriggerPortMode)_pData->trigger1Mode; }
            set { _pData->trigger1Mode = (short)value; }
        }

        public TriggerPolarity Trigger1Polarity
        {
            get { return (TriggerPolarity)_pData->trigger1Polarity; }
            set { _pData->trigger1Polarity = (short)value; }
        }

        public TriggerPortMode Trigger2Mode
        {
            get { return (TriggerPortMode)_pData->trigger2Mode; }
            set { _pData->trigger2Mode = (short)value; }
        }

        public TriggerPolarity Trigger2Polarity
        {
            get { return (TriggerPolarity)_pData->trigger2Polarity; }
            set { _pData->trigger2Polarity = (short)value; }
        }

        /// <summary>
        /// Setting casts to int, which truncates toward zero, so 12.9 stores 12; a decimal outside
        /// the int range throws OverflowException.
        /// </summary>
        public decimal LowerLimit
        {
            get { return _pData->lowerLimit; }
            set { _pData->lowerLimit = (int)value; }
        }

        public decimal UpperLimit
        {
            get { return _pData->upperLimit; }
            set { _pData->upperLimit = (int)value; }
        }

        /// <summary>
        /// The int is cast to short, which in the default unchecked context wraps, so 40000 would
        /// store -25536.
        /// </summary>
        public int SmoothingSamples
        {
            get { return _pData->smoothingSamples; }
            set { _pData->smoothingSamples = (short)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // Enum values become their StringValue labels, while limits and smoothing stay
            // numeric.
            return new Dictionary<string, object> { { "Trigger 1 Mode", Trigger1Mode.GetStringValue() }, { "Trigger 1 Polarity", Trigger1Polarity.GetStringValue() }, { "Trigger 2 Mode", Trigger2Mode.GetStringValue() }, { "Trigger 2 Polarity", Trigger2Polarity.GetStringValue() }, { "Lower Limit", LowerLimit }, { "Upper Limit", UpperLimit }, { "Smoothing Samples", SmoothingSamples } };
        }
    }

    /// <summary>
    /// The two trigger ports of a piezo cube: a port may step the output when triggered, or signal a move.
    /// </summary>
    public unsafe class KCubeTriggerConfigSettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// Shares the native block type with the strain gauge variant; here the mode and polarity
        /// codes are read with step meanings.
        /// </summary>
        private readonly GenericPiezo.CKCubeTriggerConfigSettingsItem.CKCubeTriggerConfigSettings* _pData;

        public enum TriggerPortMode : short
        {
            [StringValue("Disabled")]
            Off = 0x00,
            [StringValue("Input")]
            GPI = 0x01,
            [StringValue("Step Input")]
            Step_Move_Input = 0x02,
            [StringValue("Step Down Input")]
            Step_Down_Input = 0x03,
            /// <summary>
            /// Uses 0x0a, the code the strain gauge enum calls GPO, so the same native value reads
            /// differently depending on which wrapper holds the block.
            /// </summary>
            [StringValue("Step Output")]
            Step_Move_Output = 0x0a,
        }

        /// <summary>
        /// Same codes, 1 and 2, as the strain gauge polarity enum, with different labels.
        /// </summary>
        public enum TriggerPolarity : short
        {
            [StringValue("High")]
            TriggerHigh = 0x01,
            [StringValue("Low")]
            TriggerLow = 0x02,
        }

        public KCubeTriggerConfigSettings(GenericPiezo.CKCubeTriggerConfigSettingsItem* pSettings)
            : base(SettingsUseType.UseEitherSettings)
        {
            _pData = pSettings->pData;
        }

        public TriggerPortMode Trigger1Mode
        {
            get { return (TriggerPortMode)_pData->trigger1Mode; }
            set { _pData->trigger1Mode = (short)value; }
        }

        public TriggerPolarity Trigger1Polarity
        {
            get { return (TriggerPolarity)_pData->trigger1Polarity; }
            set { _pData->trigger1Polarity = (short)value; }
        }

        public TriggerPortMode Trigger2Mode
        {
            get { return (TriggerPortMode)_pData->trigger2Mode; }
            set { _pData->trigger2Mode = (short)value; }
        }

        public TriggerPolarity Trigger2Polarity
        {
            get { return (TriggerPolarity)_pData->trigger2Polarity; }
            set { _pData->trigger2Polarity = (short)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // Only the four port fields are listed here; this wrapper does not read the limit and
            // smoothing fields of the block.
            return new Dictionary<string, object> { { "Trigger 1 Mode", Trigger1Mode.GetStringValue() }, { "Trigger 1 Polarity", Trigger1Polarity.GetStringValue() }, { "Trigger 2 Mode", Trigger2Mode.GetStringValue() }, { "Trigger 2 Polarity", Trigger2Polarity.GetStringValue() } };
        }
    }

    /// <summary>One set of PID gains of a closed loop; PIDIndex names the set.</summary>
    public class PIDConstantsSet
    {
        /// <summary>
        /// Forms the display key "PID n" in PIDConstantsSettingsArray.PropertyList, so sets that
        /// share an index show as one line.
        /// </summary>
        public int PIDIndex { get; set; }

        public decimal Proportional { get; set; }

        public decimal Integral { get; set; }

        public decimal Derivative { get; set; }

        public bool PIDDerivFilterOn { get; set; }
    }

    /// <summary>The device's array of PID gain sets.</summary>
    public class PIDConstantsSettingsArray : DeviceSettingsSectionBase
    {
        /// <summary>
        /// Starts empty; GetData hands out this same list and SetData replaces it by reference.
        /// </summary>
        private List<PIDConstantsSet> _sets = new List<PIDConstantsSet>();

        public PIDConstantsSettingsArray()
            : base(SettingsUseType.UseEitherSettings)
        {
        }

        public List<PIDConstantsSet> GetData()
        {
            return _sets;
        }

        public void SetData(List<PIDConstantsSet> sets)
        {
            _sets = sets;
        }

        public override Dictionary<string, object> PropertyList()
        {
            Dictionary<string, object> list = new Dictionary<string, object>();
            foreach (PIDConstantsSet set in _sets)
            {
                // Indexer assignment, so a later set with the same PIDIndex replaces the earlier
                // line, and only the three gains are listed. For example, index 0 with P 1.5, I
                // 0.2 and D 0 maps "PID 0" to "P 1.5 I 0.2 D 0", with the decimals formatted in
                // the current culture.
                list["PID " + set.PIDIndex] = string.Format("P {0} I {1} D {2}", set.Proportional, set.Integral, set.Derivative);
            }
            return list;
        }
    }

    public interface IPIDConstArraySettings
    {
        PIDConstantsSettingsArray PIDConstArray { get; }
    }
}

namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    using System.Collections.Generic;
    using Thorlabs.MotionControl.DeviceManagerCLI;

    /// <summary>The travel range of the piezo stage, used when the stage position is shown.</summary>
    public class PiezoTravelRangeSettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// Unlike the pointer-backed sections, the three properties here are plain managed values
        /// that start as false and zero.
        /// </summary>
        public PiezoTravelRangeSettings()
            : base(SettingsUseType.OnlyUseDeviceSettings)
        {
        }

        public bool UseStagePosition { get; set; }

        public decimal PiezoStageTravel { get; set; }

        public decimal MaxTravelRange { get; set; }

        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "Use Stage Position", UseStagePosition }, { "Piezo Stage Travel", PiezoStageTravel }, { "Max Travel Range", MaxTravelRange } };
        }
    }

    public interface IPiezoTravelRangeSettings
    {
        PiezoTravelRangeSettings TravelRangeSettings { get; }
    }
}
