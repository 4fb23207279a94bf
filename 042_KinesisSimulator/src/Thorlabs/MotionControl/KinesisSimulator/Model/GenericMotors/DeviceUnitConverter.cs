namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    public class DeviceUnitConverter
    {
        public bool RotationalStage { get; private set; }

        private readonly decimal _lengthFactor;
        private readonly decimal _velocityFactor;
        private readonly decimal _accelerationFactor;

        /// <summary>
        /// Constructor for calculating factors from scaling data like RDT, DDSM, DDSM100s, OPA etc
        /// </summary>
        /// <param name="toUnitRatio">Overall milimetres:revs ratio</param>
        /// <param name="samplingRate">Firmware sample rate</param>
        /// <param name="factor">Unit factor for velocity and acceleration calcs</param>
        /// <param name="rotationalStage">Specify if stage is rotational</param>
        protected DeviceUnitConverter(decimal toUnitRatio, decimal samplingRate, decimal factor, bool rotationalStage)
        {
            RotationalStage = rotationalStage;

            // Throws DivideByZeroException when the ratio is zero, so every derived type must pass
            // a non-zero ratio.
            _lengthFactor = 1 / toUnitRatio;

            _velocityFactor = _lengthFactor / (samplingRate * factor);

            // Acceleration divides by the sampling rate squared where velocity divides by it once.
            _accelerationFactor = _lengthFactor / (samplingRate * samplingRate * factor);
        }

        /// <summary>
        /// Constructor for calculating factors from scaling data like Stepper motors, KDM, PRM1Z8
        /// </summary>
        /// <param name="toUnitRatio">Overall milimetres:revs ratio</param>
        /// <param name="velocityFactor">velocity factor is calculated based on sample time (25Mhz on KDC101, 256us on KPZ, 50us on Bossac, 97.656us on BSC201, 6us on legacy TMCs), 
        /// then convert to seconds, then apply gearbox ratio and finally pitch and steps per revolution</param>
        /// <param name="accelerationFactor">acceleration factor is calculated based on sample time (25Mhz on KDC101, 256us on KPZ, 50us on Bossac, 97.656us on BSC201, 6us on legacy TMCs), 
        /// then apply gearbox ratio and finally pitch and steps per revolution</param>
        /// <param name="microsteps">Number of microsteps</param>
        /// <param name="rotationalStage">Specify if stage is rotational</param>
        protected DeviceUnitConverter(decimal toUnitRatio, decimal microsteps, decimal velocityFactor, decimal accelerationFactor, bool rotationalStage)
        {
            RotationalStage = rotationalStage;

            // A zero ratio or microstep count throws DivideByZeroException here rather than
            // yielding an invalid converter.
            _lengthFactor = 1.0m / (toUnitRatio * microsteps);

            _velocityFactor = 1.0m / (toUnitRatio * microsteps * velocityFactor);

            _accelerationFactor = 1.0m / (toUnitRatio * microsteps * accelerationFactor);
        }

        public enum UnitTypes
        {
            Length,
            Velocity,
            Acceleration
        }

        public bool IsValid
        {
            // Negative ratios or factors produce negative factors and make the converter invalid;
            // conversions still run but give sign-flipped results.
            get { return _lengthFactor > 0 && _velocityFactor > 0 && _accelerationFactor > 0; }
        }

        public decimal DeviceUnitToReal(decimal value, UnitTypes unitType)
        {
            switch (unitType)
            {
                case UnitTypes.Length:
                    return value*_lengthFactor;
                case UnitTypes.Velocity:
                    return value*_velocityFactor;
                case UnitTypes.Acceleration:
                    return value*_accelerationFactor;
                // Unknown unit types map to zero instead of throwing.
                default:
                    return 0;
            }
        }

        public int RealToDeviceUnit(decimal value, UnitTypes unitType)
        {
            // An unrecognised unit type leaves this at zero, so the result is 0 device units.
            decimal intermediate = 0;

            switch (unitType)
            {
                case UnitTypes.Length:
                    // Adding 0.5 before flooring rounds to the nearest count with halves going
                    // upward, e.g. 2.5 becomes 3 and -2.7 becomes -3.
                    intermediate = (value/_lengthFactor) + (decimal)0.5;
                    break;
                case UnitTypes.Velocity:
                    intermediate = (value/_velocityFactor) + (decimal)0.5;
                    break;
                case UnitTypes.Acceleration:
                    intermediate = (value/_accelerationFactor) + (decimal)0.5;
                    break;
            }

            // Clamping to the int range before the cast avoids an OverflowException from
            // converting an out-of-range decimal; values beyond the range saturate at int.MinValue
            // or int.MaxValue.
            return (int)System.Math.Floor(System.Math.Min(System.Math.Max(intermediate, int.MinValue), int.MaxValue));
        }
    }

    public class DCDeviceUnitConverter : DeviceUnitConverter
    {
        /// <summary>
        /// Works out to roughly 0.000341 seconds per sample.
        /// </summary>
        private static readonly decimal DC_SamplingRate = (decimal)1024 / 3000000;
        private static readonly decimal Factor = (decimal)0xFFFF;

        public DCDeviceUnitConverter(decimal gearboxRatio, decimal stepsPerRevolution, decimal pitch, bool rotationalStage)
            : base(gearboxRatio * stepsPerRevolution / pitch, DC_SamplingRate, Factor, rotationalStage)
        {
        }
    }

    public class BrushlessDeviceUnitConverter : DeviceUnitConverter
    {
        /// <summary>
        /// Works out to 0.0001024 seconds per sample.
        /// </summary>
        private static readonly decimal Brushless_SamplingRate = (decimal)1024 / 10000000;
        private static readonly decimal Factor = (decimal)0xFFFF;

        public BrushlessDeviceUnitConverter(int countsPerRevolution, bool rotationalStage)
            : base(countsPerRevolution, Brushless_SamplingRate, Factor, rotationalStage)
        {
        }
    }

    public class StepperDeviceUnitConverterV1 : DeviceUnitConverter
    {
        /// <summary>
        /// Passed as the microstep count, so one real unit equals ratio times 128 counts.
        /// </summary>
        private static readonly decimal Stepper_SamplingRate1 = 128.0m;
        private static readonly decimal VELOCITY_FACTOR = 1;
        private static readonly decimal ACCEL_FACTOR = 1;

        public StepperDeviceUnitConverterV1(decimal gearboxRatio, decimal stepsPerRevolution, decimal pitch, bool rotationalStage)
            : base(gearboxRatio * stepsPerRevolution / pitch, Stepper_SamplingRate1, VELOCITY_FACTOR, ACCEL_FACTOR, rotationalStage)
        {
        }
    }

    public class StepperDeviceUnitConverterV2 : DeviceUnitConverter
    {
        private static readonly decimal Stepper_SamplingRate2 = 409600.0m;
        private static readonly decimal Stepper_SamplingRate2_perStep = 2048.0m;
        private static readonly decimal VELOCITY_FACTOR = 53.6870912m;
        private static readonly decimal ACCEL_FACTOR = 0.011001100110011001100110011m;

        /// <summary>
        /// Here the steps per revolution take the microstep slot, scaled by 2048, while the ratio
        /// holds only gearbox over pitch; e.g. gearbox 1, pitch 1, 200 steps gives 409600 counts
        /// per unit, matching Stepper_SamplingRate2.
        /// </summary>
        public StepperDeviceUnitConverterV2(decimal gearboxRatio, decimal stepsPerRevolution, decimal pitch, bool rotationalStage)
            : base(gearboxRatio / pitch, Stepper_SamplingRate2_perStep * stepsPerRevolution, VELOCITY_FACTOR, ACCEL_FACTOR, rotationalStage)
        {
        }
    }
}
