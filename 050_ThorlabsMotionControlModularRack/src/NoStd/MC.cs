namespace Thorlabs.MotionControl.ModularRackCLI.NoStd
{
    /// <summary>
    /// The command categories of the modules a modular rack holds, which are also the device type
    /// prefixes of the racks.
    /// </summary>
    public static class MC
    {
        public const int CmdCategory_StepperMotor = 50;
        public const int CmdCategory_Piezo = 51;
        public const int CmdCategory_NanoTrak = 52;
        public const int CmdCategory_BrushlessMotor = 54;
    }
}
