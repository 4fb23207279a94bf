/*
 * Bit flags that combine with OR. StdOutput equals 0x0007 (1|2|4), and StdLogging adds Info 0x0008
 * and Diagnostic 0x0010, giving 0x001F.
 */
using System;

namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    [Flags]
    public enum LoggingCatagoryCLI
    {
        Header = 0x0001,
        Error = 0x0002,
        Warning = 0x0004,
        Info = 0x0008,
        Diagnostic = 0x0010,
        DiagnosticExt = 0x0020,
        Timing = 0x0080,
        Comms = 0x0100,
        CommsRx1 = 0x1000,
        CommsRx2 = 0x2000,
        CommsTx1 = 0x4000,
        CommsTx2 = 0x8000,
        StdOutput = Header | Error | Warning,
        StdLogging = StdOutput | Info | Diagnostic
    }
}
