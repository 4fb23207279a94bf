namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    /// Logging category mask bits. The layout is the internal settings' mask, so the two convert by
    /// value: Normal is the header bit, ExtendedExceptionTracing the warning bit, ExtendedLogging the
    /// diagnostic bit and ExtendedCommunication the comms bit.
    /// </summary>
    [System.Flags]
    public enum LoggingCatagoryCLI
    {
        Normal = 0x0001,
        Error = 0x0002,
        ExtendedExceptionTracing = 0x0004,
        Information = 0x0008,
        ExtendedLogging = 0x0010,
        DiagnosticExt = 0x0020,
        XmlInput = 0x0040,
        Timing = 0x0080,
        ExtendedCommunication = 0x0100,
        XmlOutput = 0x0200,
        CommsRx1 = 0x1000,
        CommsRx2 = 0x2000,
        CommsTx1 = 0x4000,
        CommsTx2 = 0x8000,
    }
}
