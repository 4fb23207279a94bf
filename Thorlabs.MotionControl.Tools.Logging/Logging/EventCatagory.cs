/*
 * Names each kind of log entry and each extended diagnostics sub kind as an enum value, with the
 * display text of each named kind in its StringValue attribute. Second names are the same value as
 * their first name. Comparisons such as Type == Error therefore also match the second name.
 * Printing the value gives one name of the set, and which one is not fixed. Kinds up to 0x0080 are
 * single bits. The values from 0x10000 on are counted up by one.
 */
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Tools.Logging
{
    /// <summary>
    /// The kind of a log entry. The first kinds carry the bit of the native logging category
    /// flags; second names of one kind share its value.
    /// </summary>
    public enum EventCatagory
    {
        [StringValue("Header")] Header = 0x0001,
        [StringValue("Error")] Error = 0x0002,
        /// <summary>
        /// Errors is the same value as Error, so EventLogger's tests for Error also catch entries
        /// recorded as Errors.
        /// </summary>
        [StringValue("Error")] Errors = Error,
        [StringValue("Warning")] Warning = 0x0004,
        [StringValue("Information")] Information = 0x0008,
        [StringValue("Information")] Info = Information,
        [StringValue("Diagnostics")] Diagnostics = 0x0010,
        [StringValue("Diagnostics")] Diagnostic = Diagnostics,
        [StringValue("Extended Diagnostics")] ExtendedDiagnostics = 0x0020,
        [StringValue("Extended Diagnostics")] DiagnosticExt = ExtendedDiagnostics,
        [StringValue("Timing")] TimeLog = 0x0080,
        [StringValue("Timing")] Timing = TimeLog,
        /// <summary>
        /// From here the values are not single bits: 0x10001 also holds bit 0x0001, so XmlOutput
        /// &amp; Header is nonzero and masking these against the low kinds gives false matches.
        /// </summary>
        [StringValue("XML Input")] XmlInput = 0x10000,
        [StringValue("XML Output")] XmlOutput = 0x10001,
        [StringValue("Critical")] Critical = 0x10002,
        [StringValue("Communications")] Communications = 0x10003,
        [StringValue("Communications")] Comms = Communications,
        /// <summary>
        /// Exceptions through Abort carry no StringValue, so an attribute lookup finds no display
        /// text for them.
        /// </summary>
        Exceptions = 0x10004,
        StatusDetail = 0x10005,
        Builder = 0x10006,
        General = 0x10007,
        Simulator = 0x10008,
        PipeServer = 0x10009,
        InboundCommand = 0x1000A,
        Abort = 0x1000B,
        /// <summary>
        /// Connection and PipeComms are Information itself, and PipeCommsDetail is Communications,
        /// so entries recorded under these names are stored, filtered and printed as those kinds.
        /// </summary>
        [StringValue("Information")] Connection = Information,
        [StringValue("Information")] PipeComms = Information,
        [StringValue("Communications")] PipeCommsDetail = Communications,
    }

    /// <summary>
    /// The sub kind of an extended diagnostics entry, valued as the native comms logging flags
    /// (and as DeviceManagerCLI.ExtendedLoggingCatagory); second names share the value.
    /// </summary>
    public enum ExtendedLoggingCatagory
    {
        /// <summary>
        /// Comms through CommsTx2 are single bits from 0x0100 to 0x8000, so they can be combined as
        /// a mask; AssemblyCommunication onward count up from 0x10000 instead.
        /// </summary>
        [StringValue("Comms")] Comms = 0x0100,
        [StringValue("Comms")] CommsLog = Comms,
        [StringValue("Comms Rx")] CommsRx1 = 0x1000,
        [StringValue("Comms Rx")] CommsRx = CommsRx1,
        [StringValue("Comms Rx Status")] CommsRx2 = 0x2000,
        [StringValue("Comms Rx Status")] CommsStatusRx = CommsRx2,
        /// <summary>
        /// Three names share 0x2000, and the name printed for that value may be any of them.
        /// </summary>
        [StringValue("Comms Rx Status")] RawComms = CommsRx2,
        [StringValue("Comms Tx")] CommsTx1 = 0x4000,
        [StringValue("Comms Tx")] CommsTx = CommsTx1,
        [StringValue("Comms Tx Status")] CommsTx2 = 0x8000,
        [StringValue("Comms Tx Status")] CommsStatusxTx = CommsTx2,
        [StringValue("Comms Tx Status")] MessageExchange = CommsTx2,
        AssemblyCommunication = 0x10000,
        CommsMsgResponse = 0x10001,
        DC_Status = 0x10002,
        DeviceComms = 0x10003,
        DeviceMessage = 0x10004,
        MessageProcessing = 0x10005,
        MessageQueue = 0x10006,
        PipeRead = 0x10007,
        PipeWrite = 0x10008,
        RawPipeCommunication = 0x10009,
        RawSocketCommunication = 0x1000A,
    }
}
