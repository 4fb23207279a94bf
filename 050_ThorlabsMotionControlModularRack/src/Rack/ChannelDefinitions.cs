namespace Thorlabs.MotionControl.ModularRackCLI.Rack
{
    /// <summary>
    /// Holds the enumeration of module kinds that a rack bay can report.
    /// </summary>
    public class ChannelDefinitions
    {
        public ChannelDefinitions()
        {
        }

        /// <summary>
        /// Numeric values identify each bay's module kind; keep them stable, because callers may
        /// compare or store the raw numbers.
        /// </summary>
        public enum ModularRackDevices
        {
            ModularRackStepperMotor = 50,
            ModularRackPiezo = 51,
            ModularRackNanoTrak = 52,
            ModularRackBrushlessMotor = 54,

            // The names the UI library (010) gives the same module kinds.
            ModularRackStepperMotorController = ModularRackStepperMotor,
            StepperMotor = ModularRackStepperMotor,
            StepperMotorUnit = ModularRackStepperMotor,
            ModularRackPZMPiezoController = ModularRackPiezo,
            PiezoUnit = ModularRackPiezo,
            ModularPiezo = ModularRackPiezo,
            ModularRackPrecisionMotionController = ModularRackNanoTrak,
            NanoTrakUnit = ModularRackNanoTrak,
            Benchtop_NanoTrak = ModularRackNanoTrak,
            ModularRackBrushlessMotorController = ModularRackBrushlessMotor,
            BrushlessMotorUnit = ModularRackBrushlessMotor,
            Brushless_Motor = ModularRackBrushlessMotor,
        }

    }
}
