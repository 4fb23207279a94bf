using Thorlabs.MotionControl.ModularRackCLI.NoStd;

namespace Thorlabs.MotionControl.ModularRackCLI.Rack
{
    /// <summary>
    /// The device type of each modular rack unit, as ModularRack registers them.
    /// </summary>
    public static class ThorlabsModularRackComponentConstants
    {
        public const int ModularStepperMotorUnit = MC.CmdCategory_StepperMotor;
        public const int ModularPiezoUnit = MC.CmdCategory_Piezo;
        public const int ModularNanoTrakUnit = MC.CmdCategory_NanoTrak;
    }
}
