/*
 * Names the K-Cube NanoTrak's thirteen TIA ranges with their display labels, and holds how the
 * range is chosen: auto or manual, and which ranges a change moves through.
 */
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters
{
    /// <summary>
    /// How the K-Cube NanoTrak's TIA chooses its range; its ranges run from 5nA to 5mA.
    /// </summary>
    public class KTIARangeParameters
    {
        /// <summary>
        /// The numbers run from 3 to 15, one step per range, and the label for each value comes
        /// from its StringValue attribute.
        /// </summary>
        public enum KTIARange
        {
            [StringValue("5nA")] Range1 = 3,
            [StringValue("16.6nA")] Range2 = 4,
            [StringValue("50nA")] Range3 = 5,
            [StringValue("166nA")] Range4 = 6,
            [StringValue("500nA")] Range5 = 7,
            [StringValue("1.66µA")] Range6 = 8,
            [StringValue("5µA")] Range7 = 9,
            [StringValue("16.6µA")] Range8 = 10,
            [StringValue("50µA")] Range9 = 11,
            [StringValue("166µA")] Range10 = 12,
            [StringValue("500µA")] Range11 = 13,
            [StringValue("1.66mA")] Range12 = 14,
            [StringValue("5mA")] Range13 = 15,
        }

        public TIARangeModes Mode { get; set; }

        public TIAOddOrEven ChangeToOddOrEven { get; set; }
    }
}
