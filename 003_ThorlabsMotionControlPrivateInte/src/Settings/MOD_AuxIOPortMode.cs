namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    /// <summary>
    /// Aux IO Port Mode Enumeration
    /// </summary>
    public enum MOD_AuxIOPortMode : short
    {
        /// <summary>
        /// Numbering starts at 1, so 0 is not a valid mode.
        /// </summary>
        MOD_AUXIOPORTMODE_SW = 0x0001,
        MOD_AUXIOPORTMODE_ENC = 0x0002
    }
}
