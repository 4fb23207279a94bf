/*
 * Lists the numeric codes that identify each kind of modular rack channel, with explicit values
 * 50, 51, 52 and 54.
 */
namespace Thorlabs.MotionControl.ModularRackCLI.Rack
{
    public class ChannelDefinitions
    {
        public ChannelDefinitions()
        {
        }

        public enum ModularRackDevices
        {
            ModularRackStepperMotor = 50,
            ModularRackPiezo = 51,
            ModularRackNanoTrak = 52,
            ModularRackBrushlessMotor = 54,
        }

    }
}
