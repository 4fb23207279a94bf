/*
 * Short-backed monitor variable codes numbered 1 to 6. No member is zero, so
 * default(MOD_AnalogMonitorVariableTypes) matches no named value.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    /// <summary>
    /// Analog Monitor Variable Types Enumeration
    /// </summary>
    public enum MOD_AnalogMonitorVariableTypes : short
    {
        MOD_MONITORVAR_POSERROR = 0x0001,
        MOD_MONITORVAR_POSITION = 0x0002,
        MOD_MONITORVAR_IPHASEA = 0x0003,
        MOD_MONITORVAR_IPHASEB = 0x0004,
        MOD_MONITORVAR_IPHASEC = 0x0005,
        MOD_MONITORVAR_IMOT = 0x0006
    }
}
