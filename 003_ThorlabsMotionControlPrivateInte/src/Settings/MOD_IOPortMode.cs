namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    /// <summary>
    /// IO Port mode enumeration
    /// </summary>
    public enum MOD_IOPortMode : short
    {
        /// <summary>
        /// Numbering starts at 0, so a default (zero) value means digital input.
        /// </summary>
        MOD_IOPORTMODE_DIGIN = 0x0000,
        MOD_IOPORTMODE_DIGOUT = 0x0001,
        MOD_IOPORTMODE_ANALOGOUT = 0x0002
    }
}
