using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.TCube.TECCLI
{
    /// <summary>
    /// The ranges of a TEC controller for each sensor: a transducer and the 20 kOhm thermistor
    /// read degrees Celsius, the 200 kOhm thermistor reads kOhm.
    /// </summary>
    public static class TECLimits
    {
        /// <summary>
        /// The sensor types, numbered as the device stores them.
        /// </summary>
        public enum SensorTypes : short
        {
            [StringValue("Transducer")]
            Transducer = 0,

            [StringValue("20kOhm Thermistor")]
            Thorlabs_LTC610_20K = 1,

            [StringValue("200kOhm Thermistor")]
            NTC_8 = 2,
        }

        public enum TECJogDirection
        {
            Forward = 1,
            Reverse = 2,
        }

        public static string Units(SensorTypes sensorType)
        {
            return sensorType == SensorTypes.NTC_8 ? "kOhm" : "C";
        }

        public static decimal MinValue(SensorTypes sensorType)
        {
            return sensorType == SensorTypes.NTC_8 ? 0M : -45M;
        }

        public static decimal MaxValue(SensorTypes sensorType)
        {
            return sensorType == SensorTypes.NTC_8 ? 200M : 145M;
        }

        public static decimal ValueIncrement(SensorTypes sensorType)
        {
            return 0.01M;
        }

        public static decimal MinStepValue(SensorTypes sensorType)
        {
            return 0.01M;
        }

        public static decimal MaxStepValue(SensorTypes sensorType)
        {
            return 10M;
        }
    }
}
