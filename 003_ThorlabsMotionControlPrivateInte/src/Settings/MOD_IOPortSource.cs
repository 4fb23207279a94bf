/*
 * Short-backed port source codes: 0 selects software, and 1 to 3 select channels one to three.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    /// <summary>
    /// IO Port source enumeration
    /// </summary>
    public enum MOD_IOPortSource : short
    {
        MOD_IOPORTSOURCE_SOFTWARE = 0x0000,
        MOD_IOPORTSOURCE_CHAN1 = 0x0001,
        MOD_IOPORTSOURCE_CHAN2 = 0x0002,
        MOD_IOPORTSOURCE_CHAN3 = 0x0003
    }
}
