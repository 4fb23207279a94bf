using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    /// <summary>
    /// The tracking circle: how its diameter is chosen and the diameter in NanoTrak units.
    /// </summary>
    public class CircleParameters
    {
        /// <summary>
        /// The values are those of the native NT_CircleDiameterMode: 1 uses the diameter given here,
        /// 3 the diameter looked up for the TIA range.
        /// </summary>
        public enum CircleDiameterModes
        {
            [StringValue("User Defined")] UserDefined = 1,
            [StringValue("User Defined")] User = UserDefined,
            [StringValue("User Defined")] UserAdjustable = UserDefined,
            [StringValue("User Defined")] FixedDiameter = UserDefined,
            [StringValue("User Defined")] Displacement = UserDefined,
            [StringValue("Look Up Table")] Table = 3,
            [StringValue("Look Up Table")] LUT = Table,
        }

        public CircleParameters()
        {
            this.Mode = CircleDiameterModes.UserDefined;
        }

        public CircleDiameterModes Mode { get; set; }

        public double Diameter { get; set; }
    }

    /// <summary>
    /// Phase compensation of the horizontal and vertical drives, handed to the device as a whole.
    /// </summary>
    public class HVCompensationParams
    {
    }
}
