using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    /// <summary>
    /// How the TIA (trans-impedance amplifier) chooses its range. The range values are those of the
    /// native NT_TIARange, so the two enums cast into one another.
    /// </summary>
    public class TIARangeParameters
    {
        public enum TIARange
        {
            [StringValue("3nA")] Range3nA = 3,
            [StringValue("10nA")] Range10nA = 4,
            [StringValue("30nA")] Range30nA = 5,
            [StringValue("100nA")] Range100nA = 6,
            [StringValue("300nA")] Range300nA = 7,
            [StringValue("1µA")] Range1uA = 8,
            [StringValue("3µA")] Range3uA = 9,
            [StringValue("10µA")] Range10uA = 10,
            [StringValue("30µA")] Range30uA = 11,
            [StringValue("100µA")] Range100uA = 12,
            [StringValue("300µA")] Range300uA = 13,
            [StringValue("1mA")] Range1mA = 14,
            [StringValue("3mA")] Range3mA = 15,
            [StringValue("10mA")] Range10mA = 16,
        }

        public enum TIARangeModes
        {
            [StringValue("Auto")] Auto = 1,
            [StringValue("Auto")] autoRange = Auto,
            [StringValue("Manual")] Manual = 2,
            [StringValue("Manual")] fixedRange = Manual,
        }

        public enum OddOrEven
        {
            [StringValue("Odd and even")] OddAndEven = 1,
            [StringValue("Odd")] Odd = 2,
            [StringValue("Even")] Even = 3,
        }

        public TIARangeModes Mode { get; set; }

        public OddOrEven ChangeToOddOrEven { get; set; }
    }

    /// <summary>
    /// The filters of the TIA input; the frequencies are those of the native NT_LowPassFrequency.
    /// </summary>
    public class LowPassFilters
    {
        public enum LowPassFrequency
        {
            [StringValue("None")] NT_LowPassNone = 0,
            [StringValue("1Hz")] NT_LowPass_1Hz = 1,
            [StringValue("3Hz")] NT_LowPass_3Hz = 2,
            [StringValue("10Hz")] NT_LowPass_10Hz = 3,
            [StringValue("30Hz")] NT_LowPass_30Hz = 4,
            [StringValue("100Hz")] NT_LowPass_100Hz = 5,
        }
    }
}
