namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    using System.Collections.Generic;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.PrivateInternal;

    using InternalMotor = Thorlabs.MotionControl.PrivateInternal.Motor;

    using Thorlabs.MotionControl.Tools.Common;

    /// <summary>The limit settings for a Motor setup.</summary>
    public class LimitSettings: DeviceSettingsSectionBase
    {
        /// <summary> The internal Limit Settings.</summary>
        private InternalMotor.LimitSettings _internal;

        /// <summary>Initializes a new instance of the <see cref="LimitSettings"/> class.</summary>
        /// <param name="settings">The limit settings.</param>
        internal LimitSettings(InternalMotor.LimitSettings settings)
            : base(settings.UseType)
        {
            // Properties act on this shared internal object, so changes show up in any other
            // holder of the same settings.
            _internal = settings;
        }

        /// <summary> The limit switch action.</summary>
        public enum LimitSwitchAction
        {
            /// <summary> The ignore. </summary>
            [StringValue("Ignore")]
            Ignore = 1,

            /// <summary> The limit switch makes. </summary>
            [StringValue("Switch Makes")]
            Make = 2,

            /// <summary> The limit switch breaks. </summary>
            [StringValue("Switch Breaks")]
            Break = 3,

            /// <summary> The limit swith makes on the home. </summary>
            [StringValue("Switch Makes (Home)")]
            Home_Make = 4,

            /// <summary> The limit switch breaks on the home. </summary>
            [StringValue("Switch Breaks (Home)")]
            Home_Break = 5,

            /// <summary> The PMD indexing. </summary>
            [StringValue("PMD indexing")]
            PMD_Index = 6,

            /// <summary> The ignore_ swapped. </summary>
            [StringValue("Ignore (*)")]
            Ignore_Swapped = 129,

            /// <summary> The makes_ swapped. </summary>
            [StringValue("Switch Makes (*)")]
            Make_Swapped = 130,

            /// <summary> The breaks_ swapped. </summary>
            [StringValue("Switch Breaks (*)")]
            Break_Swapped = 131,

            /// <summary> The home_ makes_ swapped. </summary>
            [StringValue("Switch Makes (Home) (*)")]
            Home_Make_Swapped = 132,

            /// <summary> The home_ breaks_ swapped. </summary>
            [StringValue("Switch Breaks (Home) (*)")]
            Home_Break_Swapped = 133,
        }

        /// <summary> The limits software approach policy.</summary>
        public enum LimitsSoftwareApproachPolicies : short
        {
            /// <summary> Movement that exceeds the limits will be disallowed. </summary>
            [StringValue("Complete moves only")]
            DisallowIllegalMoves = 0,

            /// <summary> Movement beyond the limits will move to the limit. </summary>
            [StringValue("Clip move to limit")]
            AllowPartialMoves = 1,

            /// <summary> Movement beyond the limits is permitted.</summary>
            [StringValue("Ignore")]
            AllowAllMoves = 2,
        }

        /// <summary> Gets the Clockwise Hard Limit action.</summary>
        /// <value> The Clockwise Hard Limit.</value>
        public LimitSwitchAction CWHardLimit
        {
            get { return (LimitSettings.LimitSwitchAction)_internal.CWHardLimit; }
            // The setter converts through int into the internal switch-mode enum; this matches
            // only as long as the two enums keep the same numbers.
            set { _internal.CWHardLimit = (InternalMotor.LimitSettings.MOT_LimitSwitchModes)(int)value; }
        }

        /// <summary> Gets the Clockwise Hard Limit string.</summary>
        /// <value> The Clockwise Hard Limit string.</value>
        public string CWHardLimitStr
        {
            // The text comes from the StringValue attribute of the current action.
            get { return EnumAttribute.GetStringValue(CWHardLimit); }
        }

         /// <summary> Gets the Counter-Clockwise Hard Limit action.</summary>
        /// <value> The Counter-Clockwise Hard Limit.</value>
        public LimitSwitchAction CCWHardLimit
        {
            get { return (LimitSettings.LimitSwitchAction)_internal.CCWHardLimit; }
            set { _internal.CCWHardLimit = (InternalMotor.LimitSettings.MOT_LimitSwitchModes)(int)value; }
        }

        /// <summary> Gets the Counter-Clockwise Hard Limit string.</summary>
        /// <value> The Counter-Clockwise Hard Limit string.</value>
        public string CCWHardLimitStr
        {
            get { return EnumAttribute.GetStringValue(CCWHardLimit); }
        }

        /// <summary> Gets the Clockwise Soft limit.</summary>
        /// <value> The Clockwise Soft Limit.</value>
        public decimal CWSoftLimitUnit
        {
            get { return _internal.CWSoftLimit; }
            set { _internal.CWSoftLimit = value; }
        }

        /// <summary> Gets the Counter-Clockwise Soft limit.</summary>
        /// <value> The Counter-Clockwise Soft Limit.</value>
        public decimal CCWSoftLimitUnit
        {
            get { return _internal.CCWSoftLimit; }
            set { _internal.CCWSoftLimit = value; }
        }

        /// <summary> Gets the software limits action.</summary>
        /// <value> The software limits action.</value>
        public LimitSwitchAction SoftLimitMode
        {
            get { return (LimitSettings.LimitSwitchAction)_internal.SoftLimitMode; }
            // SoftLimitMode uses the hard-limit action enum, but the setter converts through int
            // into the internal software-mode enum, so only values that mean something there are
            // useful.
            set { _internal.SoftLimitMode = (InternalMotor.LimitSettings.MOT_LimitSwitchSWModes)(int)value; }
        }

        /// <summary>
        /// Copied into LimitsData, where any policy other than DisallowIllegalMoves skips the range
        /// check in IsValidPosition.
        /// </summary>
        public LimitsSoftwareApproachPolicies LimitsSoftwareApproachPolicy
        {
            get { return (LimitSettings.LimitsSoftwareApproachPolicies)_internal.LimitsSoftwareApproachPolicy; }
            set { _internal.LimitsSoftwareApproachPolicy = (InternalMotor.LimitSettings.MOT_LimitsSoftwareApproachPolicy)value; }
        }

        /// <summary> Gets the software limits mode string.</summary>
        /// <value> The software limits mode string.</value>
        public string SoftLimitModeStr
        {
            get { return EnumAttribute.GetStringValue(SoftLimitMode); }
        }

        /// <summary>
        /// Display text taken from the policy's StringValue attribute.
        /// </summary>
        public string LimitsSoftwareApproachPolicyStr
        {
            get { return EnumAttribute.GetStringValue(LimitsSoftwareApproachPolicy); }
        }

        /// <summary> Gets the list of properties as a Dictionary</summary>
        /// <returns> Dictionary of properties </returns>
        public override Dictionary<string, object> PropertyList()
        {
            return _internal.PropertyList();
        }
    }
}
