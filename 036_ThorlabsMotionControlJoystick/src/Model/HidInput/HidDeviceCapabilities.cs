/*
 * Reads a HID device's report layout through the Windows hid.dll parsing calls and turns each
 * button and value input into objects that can be refreshed from raw input reports.
 * GetCapabilities gets the device's preparsed data and summary counts, then the private
 * constructor builds the Buttons and AnalogCtrls dictionaries from the per-control capability
 * arrays. After that, GetButtonStates and GetAnalogValues parse each incoming input report against
 * the same preparsed data and push the results into those objects. The preparsed data pointer is
 * shared by every parsing call and is released only by the finalizer. Feature reports are read and
 * written straight through the device handle.
 */
namespace Thorlabs.MotionControl.Joystick.Model.HidInput
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;

    using Tools.Logging;

    using static HidDeviceCapabilities.NativeMethods;

    /// <summary>
    /// Holds the HID_Caps summary of one device, the button and value controls built from it, and
    /// the preparsed data needed to decode that device's reports.
    /// </summary>
    internal class HidDeviceCapabilities
    {
        #region Fields

        /// <summary>
        /// Preparsed data from HidD_GetPreparsedData; every HidP_ call in this class needs it, so
        /// it must stay valid for the object's whole lifetime.
        /// </summary>
        private readonly IntPtr _preparsedDataPointer;
        #endregion

        #region Constructors

        /// <summary>
        /// Only GetCapabilities calls this, after HidP_GetCaps has succeeded, so every count copied
        /// here is valid for the preparsed data. The counts must be set before GetButtonCaps and
        /// GetAnalogCaps run, because both size their arrays from NumberInputButtonCaps and
        /// NumberInputValueCaps.
        /// </summary>
        private HidDeviceCapabilities(HID_Caps capabilities, IntPtr preparsedDataPointer)
        {
            _preparsedDataPointer = preparsedDataPointer;

            this.Usage = capabilities.Usage;
            this.UsagePage = capabilities.UsagePage;
            this.InputReportByteLength = capabilities.InputReportByteLength;
            this.OutputReportByteLength = capabilities.OutputReportByteLength;
            this.FeatureReportByteLength = capabilities.FeatureReportByteLength;
            this.Reserved = capabilities.Reserved;
            this.NumberLinkCollectionNodes = capabilities.NumberLinkCollectionNodes;
            this.NumberInputButtonCaps = capabilities.NumberInputButtonCaps;
            this.NumberInputValueCaps = capabilities.NumberInputValueCaps;
            this.NumberInputDataIndices = capabilities.NumberInputDataIndices;
            this.NumberOutputButtonCaps = capabilities.NumberOutputButtonCaps;
            this.NumberOutputValueCaps = capabilities.NumberOutputValueCaps;
            this.NumberOutputDataIndices = capabilities.NumberOutputDataIndices;
            this.NumberFeatureButtonCaps = capabilities.NumberFeatureButtonCaps;
            this.NumberFeatureValueCaps = capabilities.NumberFeatureValueCaps;
            this.NumberFeatureDataIndices = capabilities.NumberFeatureDataIndices;

            // A failed native read or a repeated usage key makes Dictionary.Add throw
            // ArgumentException; the catch below then sets both dictionaries to empty, so
            // AvailableControls becomes 0 and neither dictionary is ever null.
            try
            {
                this.Buttons = this.GetButtonCaps(this.Usage);
                this.AnalogCtrls = this.GetAnalogCaps(this.Usage);
            }
            catch (Exception)
            {   // I've seen the device disappear on some buggy drivers - reset to nothing for the next GetState.
                this.Buttons = new Dictionary<short, HidButton>();
                this.AnalogCtrls = new Dictionary<short, HidNumericBase>();
            }
        }

        /// <summary>
        /// Frees the preparsed data once the object is collected; until then the report parsing
        /// methods can keep using it.
        /// </summary>
        ~HidDeviceCapabilities()
        {
            HidD_FreePreparsedData(_preparsedDataPointer);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns null when HidD_GetPreparsedData or HidP_GetCaps fails, logging each case under a
        /// different event id. The product argument is not read here.
        /// </summary>
        public static HidDeviceCapabilities GetCapabilities(IntPtr hidHandle, string product)
        {
            HID_Caps capabilities = new HID_Caps();
            IntPtr preparsedDataPointer = IntPtr.Zero;

            // query device for it's capabilities & report lengths OTHERWISE get all reports are '0' in length
            if (HidD_GetPreparsedData(hidHandle, ref preparsedDataPointer))
            {
                // HidP_ calls return an NTSTATUS-style int, which is cast to HidProtocolStatus so
                // it can be compared with Success and logged by name.
                HidProtocolStatus status = (HidProtocolStatus)HidP_GetCaps(preparsedDataPointer, ref capabilities);

                if (status != HidProtocolStatus.Success)
                {
                    EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(OperationId.OpjsGetCapabilities),
                        $"GetCapabilities HidP_GetCaps {status}");
                    return null;
                }
                // The new object takes over the preparsed data pointer and frees it in its
                // finalizer.
                return new HidDeviceCapabilities(capabilities, preparsedDataPointer);
            }
             // Reached only when HidD_GetPreparsedData returns false; SetLastError on its import
             // is what makes GetLastWin32Error meaningful here.
             EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(OperationId.OpjsGetCapabilitiesWin32Error),
                $"GetCapabilities GetLastWin32Error {Marshal.GetLastWin32Error()}");
            return null;
        }

        /// <summary>
        /// Maps each input button usage on the button usage page to a HidButton tagged with the
        /// device's top-level usage. Any failure returns an empty or partial dictionary, so callers
        /// always get a dictionary.
        /// </summary>
        private Dictionary<short, HidButton> GetButtonCaps(short controllerUsage)
        {
            Dictionary<short, HidButton> capabilities = new Dictionary<short, HidButton>();

            // With no input button caps there is nothing to query, and the empty dictionary avoids
            // calling HidP_GetButtonCaps with a zero-length array.
            if (this.NumberInputButtonCaps == 0)
            {
                return capabilities;
            }

            // numCaps goes in as the array length and HidP_GetButtonCaps sets it to the number of
            // entries it filled, so the loop below uses the returned count.
            ushort numCaps = (ushort)this.NumberInputButtonCaps;
            HID_ButtonCaps[] capsArray = new HID_ButtonCaps[numCaps];
            HidProtocolStatus status = (HidProtocolStatus)HidP_GetButtonCaps(HIDP_REPORT_TYPE.HidP_Input, capsArray, ref numCaps, _preparsedDataPointer);

            if (status == HidProtocolStatus.Success)
            {
                // Each entry describes either one button or a contiguous range of buttons; entries
                // on other usage pages are skipped.
                for (int i = 0; i < numCaps; i++)
                {
                    HID_ButtonCaps caps = capsArray[i];
                    if (caps.UsagePage == USAGE_BTN)
                    {
                        // Number of data indices the range covers; this is used only in the
                        // IsRange branch. For example, DataIndexMin 3 and DataIndexMax 6 give 4
                        // buttons.
                        int buttonCount = 1 + (caps.Range.DataIndexMax - caps.Range.DataIndexMin);

                        // A range gives consecutive usages and indices. With UsageMin 1 and
                        // DataIndexMin 3, the loop adds usages 1, 2, 3, 4 with data indices 3, 4,
                        // 5, 6, keyed by usage.
                        if (caps.IsRange)
                        {
                            for (short j = 0; j < buttonCount; j++)
                            {
                                short usage = (short)(caps.Range.UsageMin + j);
                                capabilities.Add(usage, new HidButton(controllerUsage, usage, (short)(caps.Range.DataIndexMin + j)));
                            }
                        }
                        else
                        {
                            // In the single-button case only the NotRange view of the shared union
                            // is valid, so usage and data index are read from it.
                            capabilities.Add(caps.NotRange.Usage, new HidButton(controllerUsage, caps.NotRange.Usage, caps.NotRange.DataIndex));
                        }
                    }
                }
            }
            else
            {
                EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(OperationId.OpjsGetCapabilitiesWin32Error),
                    $"GetCapabilities GetButtonCaps {status}");
            }

            return capabilities;
        }

        /// <summary>
        /// Builds one control per input value usage: usage 57 becomes a HidHat and every other
        /// usage becomes a HidAnalog. Keys are usage numbers only, so the same usage on two usage
        /// pages makes Add throw, which the constructor catches.
        /// </summary>
        private Dictionary<short, HidNumericBase> GetAnalogCaps(short controllerUsage)
        {
            Dictionary<short, HidNumericBase> capabilities = new Dictionary<short, HidNumericBase>();

            if (this.NumberInputValueCaps == 0)
            {
                return capabilities;
            }

            // As with buttons, HidP_GetValueCaps rewrites numCaps to the number of entries it
            // actually filled.
            ushort numCaps = (ushort)this.NumberInputValueCaps;
            HID_ValueCaps[] capsArray = new HID_ValueCaps[numCaps];
            HidProtocolStatus status = (HidProtocolStatus)HidP_GetValueCaps(HIDP_REPORT_TYPE.HidP_Input, capsArray, ref numCaps, _preparsedDataPointer);
            if (status == HidProtocolStatus.Success)
            {
                for (int i = 0; i < numCaps; i++)
                {
                    HID_ValueCaps caps = capsArray[i];
                    // Only meaningful when IsRange is set. Unlike buttons, value caps are not
                    // filtered by usage page, and that page is passed into each control so it can
                    // be read back later.
                    int buttonCount = 1 + (caps.Range.DataIndexMax - caps.Range.DataIndexMin);

                    if (caps.IsRange)
                    {
                        for (short j = 0; j < buttonCount; j++)
                        {
                            short usage = (short)(caps.Range.UsageMin + j);
                            // Usage 57 is the one value usage given the HidHat type; the hat takes
                            // the logical range narrowed to short.
                            if (usage == 57)
                            {
                                capabilities.Add(usage, new HidHat(controllerUsage, caps.UsagePage, usage, (short)(caps.Range.DataIndexMin + j), (short)caps.LogicalMin, (short)caps.LogicalMax));
                            }
                            else
                            {
                                // Analog controls keep the full int logical and physical ranges
                                // and the bit size so they can scale raw values themselves.
                                capabilities.Add(usage, new HidAnalog(controllerUsage, caps.UsagePage, usage, (short)(caps.Range.DataIndexMin + j), caps.LogicalMin, caps.LogicalMax, caps.BitSize, caps.PhysicalMin, caps.PhysicalMax));
                            }
                        }
                    }
                    else if (caps.NotRange.Usage == 57)
                    {
                        // Single-usage entry that the code treats as a hat, built from the
                        // NotRange view of the union.
                        capabilities.Add(caps.NotRange.Usage, new HidHat(controllerUsage, caps.UsagePage, caps.NotRange.Usage, caps.NotRange.DataIndex, (short)caps.LogicalMin, (short)caps.LogicalMax));
                    }
                    else
                    {
                        // Single-usage entry that is not 57, built as an analog control from the
                        // NotRange view.
                        capabilities.Add(caps.NotRange.Usage, new HidAnalog(controllerUsage, caps.UsagePage, caps.NotRange.Usage, caps.NotRange.DataIndex, caps.LogicalMin, caps.LogicalMax, caps.BitSize, caps.PhysicalMin, caps.PhysicalMax));
                    }
                }
            }
            else
            {
                EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(OperationId.OpjsGetCapabilitiesWin32Error),
                    $"GetCapabilities HidP_GetValueCaps {status}");
            }

            return capabilities;
        }

        /// <summary>
        /// Parses one raw input report for pressed buttons and sets each known HidButton's State to
        /// whether its usage appears in the returned list. The 100-slot buffer caps how many
        /// pressed usages one report can return. Buttons are only updated when the call succeeds.
        /// The return value is whether usageLength is nonzero after the call; on success that means
        /// at least one button is pressed.
        /// </summary>
        public bool GetButtonStates(byte[] rawData)
        {
            // Slots the call does not fill stay 0.
            short[] buttonStates = new short[100];
            uint maxUsageLength = 100;
            // Link collection 0 means usages from every collection are returned; maxUsageLength
            // goes in as the buffer size and comes back as the number of usages written.
            HidProtocolStatus status = (HidProtocolStatus)HidP_GetUsages(HIDP_REPORT_TYPE.HidP_Input, USAGE_BTN, 0, buttonStates, ref maxUsageLength, _preparsedDataPointer, rawData, (uint)rawData.Length);

            if (status == HidProtocolStatus.Success)
            {
                foreach (HidButton button in this.Buttons.Values)
                {
                    // A linear Contains on the usage buffer for each button; the cost is small at
                    // these sizes.
                    button.State = buttonStates.Contains(button.Usage);
                }
            }

            return maxUsageLength != 0;
        }

        /// <summary>
        /// Reads each value control from one raw input report in a separate HidP_GetUsageValue call
        /// using the control's own usage page and usage. A control whose read fails keeps its
        /// previous value. The method returns true in every case.
        /// </summary>
        public bool GetAnalogValues(byte[] rawData)
        {
            foreach (HidNumericBase control in this.AnalogCtrls.Values)
            {
                uint controlValue = 0;
                // controlValue starts at 0 for each control, so an earlier control's reading never
                // carries over.
                HidProtocolStatus status = (HidProtocolStatus)HidP_GetUsageValue(HIDP_REPORT_TYPE.HidP_Input, control.UsagePage, 0, control.Usage, ref controlValue,  _preparsedDataPointer, rawData, (uint)rawData.Length);

                if (status == HidProtocolStatus.Success)
                {
                    // The unsigned raw value is cast to int before the control converts it; values
                    // above int.MaxValue would wrap to negative.
                    control.ProcessValue((int)controlValue);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null when length is 0 or negative, or when HidD_GetFeature fails. Otherwise it
        /// returns the filled buffer, with the report id still in byte 0.
        /// </summary>
        public static byte[] ReadFeatureData(IntPtr hidHandle, int length, byte reportId = 0x00)
        {
            if (length <= 0)
            {
                return null;
            }

            // The buffer length is passed to the driver exactly as given, so it has to match what
            // the device expects for that feature report.
            byte[] reportBuffer = new byte[length];

            // first byte is the report ID - DataItem is a zero based index so it works here.
            reportBuffer[0] = reportId;

            // HidD_GetFeature reads the report id from byte 0 and fills the buffer with the
            // report.
            if (!HidD_GetFeature(hidHandle, reportBuffer, reportBuffer.Length))
            {
                return null;
            }

            return reportBuffer;
        }

        /// <summary>
        /// Sends data as a feature report, so data must already start with its report id byte;
        /// returns the HidD_SetFeature result.
        /// </summary>
        public bool WriteFeatureData(IntPtr hidHandle, byte[] data)
        {
            // Passes a copy, so the caller's array is never handed to the native call.
            byte[] reportData = (byte[])data.Clone();
            return HidD_SetFeature(hidHandle, reportData, reportData.Length);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Top-level usage of the device, passed as controllerUsage to every HidButton, HidHat and
        /// HidAnalog it creates.
        /// </summary>
        public short Usage
        {
            get;
            private set;
        }

        public short UsagePage
        {
            get;
            private set;
        }

        public short InputReportByteLength
        {
            get;
            private set;
        }

        public short OutputReportByteLength
        {
            get;
            private set;
        }

        public short FeatureReportByteLength
        {
            get;
            private set;
        }

        /// <summary>
        /// The Reserved array taken as-is from HID_Caps.
        /// </summary>
        public short[] Reserved
        {
            get;
            private set;
        }

        public short NumberLinkCollectionNodes
        {
            get;
            private set;
        }

        public short NumberInputButtonCaps
        {
            get;
            private set;
        }

        public short NumberInputValueCaps
        {
            get;
            private set;
        }

        public short NumberInputDataIndices
        {
            get;
            private set;
        }

        public short NumberOutputButtonCaps
        {
            get;
            private set;
        }

        public short NumberOutputValueCaps
        {
            get;
            private set;
        }

        public short NumberOutputDataIndices
        {
            get;
            private set;
        }

        public short NumberFeatureButtonCaps
        {
            get;
            private set;
        }

        public short NumberFeatureValueCaps
        {
            get;
            private set;
        }

        public short NumberFeatureDataIndices
        {
            get;
            private set;
        }

        /// <summary>
        /// Button controls keyed by usage; empty when the device has no input button caps or when
        /// building them failed.
        /// </summary>
        public Dictionary<short, HidButton> Buttons
        {
            get;
            private set;
        }

        /// <summary>
        /// Hat and analog controls keyed by usage; empty when the device has no input value caps or
        /// when building them failed.
        /// </summary>
        public Dictionary<short, HidNumericBase> AnalogCtrls
        {
            get;
            private set;
        }

        /// <summary>
        /// Total controls found; 0 means no usable inputs were read.
        /// </summary>
        public int AvailableControls
        {
            get
            {
                return this.Buttons.Count + this.AnalogCtrls.Count;
            }
        }
        

        #endregion

        #region NativeMethods

        /// <summary>
        /// P/Invoke declarations and interop structs for hid.dll, imported with static using so the
        /// outer class can call them without qualification.
        /// </summary>
        internal static class NativeMethods
        {
            #region Constants
            /// <summary>
            /// Usage page value used both to filter button caps and to query pressed buttons in
            /// GetUsages.
            /// </summary>
            public const short USAGE_BTN = 0x09;
            #endregion

            #region Methods

            /// <summary>
            /// SetLastError = true on these imports keeps the Win32 error code so
            /// Marshal.GetLastWin32Error can report it.
            /// </summary>
            [DllImport("hid.dll", SetLastError = true)]
            public static extern bool HidD_GetPreparsedData(IntPtr hidDeviceObject, ref IntPtr preparsedData);

            [DllImport("hid.dll", SetLastError = true)]
            public static extern bool HidD_FreePreparsedData(IntPtr preparsedData);

            [DllImport("hid.dll", SetLastError = true)]
            internal static extern int HidP_GetCaps(IntPtr preparsedData, ref HID_Caps capabilities);

            [DllImport("hid.dll", SetLastError = true)]
            internal static extern int HidP_GetValueCaps(HIDP_REPORT_TYPE reportType, [In, Out] HID_ValueCaps[] valueCaps, ref ushort valueCapsLength, IntPtr preparsedData);

            [DllImport("hid.dll", SetLastError = true)]
            internal static extern int HidP_GetButtonCaps(HIDP_REPORT_TYPE reportType, [In, Out] HID_ButtonCaps[] valueCaps, ref ushort valueCapsLength, IntPtr preparsedData);

            [DllImport("hid.dll", SetLastError = true)]
            internal static extern int HidP_GetUsages(HIDP_REPORT_TYPE reportType, short usagePage, ushort linkCollection, [In, Out] short[] usages, ref uint usageLength, IntPtr preparsedData, [In, Out] byte[] rawData, uint rawDataLength);

            [DllImport("hid.dll", SetLastError = true)]
            internal static extern int HidP_GetUsageValue(HIDP_REPORT_TYPE reportType, short usagePage, ushort linkCollection, short usage, ref uint usageValue, IntPtr preparsedData, [In, Out] byte[] rawData, uint rawDataLength);

            /// <summary>
            /// Both feature calls take the buffer length in bytes, with the report id held in the
            /// first byte.
            /// </summary>
            [DllImport("hid.dll", SetLastError = true)]
            internal static extern bool HidD_GetFeature(IntPtr hidDeviceObject, byte[] lpReportBuffer, int reportBufferLength);

            [DllImport("hid.dll", SetLastError = true)]
            internal static extern bool HidD_SetFeature(IntPtr hidDeviceObject, byte[] lpReportBuffer, int reportBufferLength);

            #endregion

            #region Enums

            /// <summary>
            /// The values 0, 1 and 2 are passed to hid.dll as-is, so the member order must not
            /// change.
            /// </summary>
            public enum HIDP_REPORT_TYPE
            {
                HidP_Input,
                HidP_Output,
                HidP_Feature
            }

            #endregion

            /// <summary>
            /// Explicit offsets match the native button caps layout: 16 header bytes, 40 reserved
            /// bytes from 16 to 55, then the range or single-usage data at offset 56.
            /// </summary>
            [StructLayout(LayoutKind.Explicit, Pack = 1)]
            public struct HID_ButtonCaps
            {
                [FieldOffset(0)]
                public readonly short UsagePage;
                [FieldOffset(2)]
                public readonly byte ReportID;
                [FieldOffset(3), MarshalAs(UnmanagedType.U1)]
                public readonly bool IsAlias;
                [FieldOffset(4)]
                public readonly ushort BitField;
                [FieldOffset(6)]
                public readonly ushort LinkCollection;
                [FieldOffset(8)]
                public readonly short LinkUsage;
                [FieldOffset(10)]
                public readonly short LinkUsagePage;
                [FieldOffset(12), MarshalAs(UnmanagedType.U1)]
                public readonly bool IsRange;
                [FieldOffset(13), MarshalAs(UnmanagedType.U1)]
                public readonly bool IsStringRange;
                [FieldOffset(14), MarshalAs(UnmanagedType.U1)]
                public readonly bool IsDesignatorRange;
                [FieldOffset(15), MarshalAs(UnmanagedType.U1)]
                public readonly bool IsAbsolute;
                /// <summary>
                /// Ten 4-byte values fill bytes 16 to 55, so the union starts at 56.
                /// </summary>
                [FieldOffset(16), MarshalAs(UnmanagedType.ByValArray, ArraySubType = UnmanagedType.U4, SizeConst = 10)]
                public readonly uint[] Reserved;
                /// <summary>
                /// Range and NotRange share offset 56 as a union; IsRange tells which view holds
                /// valid data.
                /// </summary>
                [FieldOffset(56)]
                public readonly Hid_Range Range;
                /// <summary>
                /// Same 16 bytes as Range, read as single-usage fields.
                /// </summary>
                [FieldOffset(56)]
                public readonly Hid_NotRange NotRange;
            }

            /// <summary>
            /// Sequential layout with 2-byte fields: five report fields, 17 reserved shorts, then
            /// ten counts, in native order.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct HID_Caps
            {
                public readonly short Usage;
                public readonly short UsagePage;
                public readonly short InputReportByteLength;
                public readonly short OutputReportByteLength;
                public readonly short FeatureReportByteLength;

                /// <summary>
                /// SizeConst 17 sets how far the marshaler moves before NumberLinkCollectionNodes,
                /// so every count after it depends on this value.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
                public readonly short[] Reserved;
                public readonly short NumberLinkCollectionNodes;
                public readonly short NumberInputButtonCaps;
                public readonly short NumberInputValueCaps;
                public readonly short NumberInputDataIndices;
                public readonly short NumberOutputButtonCaps;
                public readonly short NumberOutputValueCaps;
                public readonly short NumberOutputDataIndices;
                public readonly short NumberFeatureButtonCaps;
                public readonly short NumberFeatureValueCaps;
                public readonly short NumberFeatureDataIndices;
            }

            /// <summary>
            /// Same header and union placement as HID_ButtonCaps, but bytes 16 to 55 hold the value
            /// description: bit size, report count, units, and logical and physical ranges.
            /// </summary>
            [StructLayout(LayoutKind.Explicit, Pack = 1)]
            public struct HID_ValueCaps
            {
                [FieldOffset(0)]
                public readonly short UsagePage;
                [FieldOffset(2)]
                public readonly byte ReportID;
                [FieldOffset(3), MarshalAs(UnmanagedType.I1)]
                public readonly bool IsAlias;
                [FieldOffset(4)]
                public readonly short BitField;
                [FieldOffset(6)]
                public readonly short LinkCollection;
                [FieldOffset(8)]
                public readonly short LinkUsage;
                [FieldOffset(10)]
                public readonly short LinkUsagePage;
                [FieldOffset(12), MarshalAs(UnmanagedType.U1)]
                public readonly bool IsRange;
                [FieldOffset(13), MarshalAs(UnmanagedType.U1)]
                public readonly bool IsStringRange;
                [FieldOffset(14), MarshalAs(UnmanagedType.U1)]
                public readonly bool IsDesignatorRange;
                [FieldOffset(15), MarshalAs(UnmanagedType.U1)]
                public readonly bool IsAbsolute;
                /// <summary>
                /// From here on the value caps layout departs from button caps, where these bytes
                /// are reserved.
                /// </summary>
                [FieldOffset(16), MarshalAs(UnmanagedType.U1)]
                public readonly bool HasNull;
                [FieldOffset(17)]
                public readonly byte Reserved;
                [FieldOffset(18)]
                public readonly short BitSize;
                [FieldOffset(20)]
                public readonly short ReportCount;
                [FieldOffset(22)]
                public readonly short Reserved2a;
                [FieldOffset(24)]
                public readonly short Reserved2b;
                [FieldOffset(26)]
                public readonly short Reserved2c;
                [FieldOffset(28)]
                public readonly short Reserved2d;
                [FieldOffset(30)]
                public readonly short Reserved2e;
                [FieldOffset(32)]
                public readonly uint UnitsExp;
                [FieldOffset(36)]
                public readonly uint Units;
                /// <summary>
                /// Logical and physical bounds are signed 32-bit values; they are passed to
                /// HidAnalog as-is and narrowed to short for HidHat.
                /// </summary>
                [FieldOffset(40)]
                public readonly int LogicalMin;
                [FieldOffset(44)]
                public readonly int LogicalMax;
                [FieldOffset(48)]
                public readonly int PhysicalMin;
                [FieldOffset(52)]
                public readonly int PhysicalMax;
                /// <summary>
                /// The same overlapping Range and NotRange union as in HID_ButtonCaps, chosen by
                /// IsRange.
                /// </summary>
                [FieldOffset(56)]
                public readonly Hid_Range Range;
                [FieldOffset(56)]
                public readonly Hid_NotRange NotRange;
            }

            /// <summary>
            /// Backed by uint so that codes with the high bit set fit without overflow when the int
            /// result of a HidP_ call is cast.
            /// </summary>
            public enum HidProtocolStatus : uint
            {
                /// <summary>Success</summary>
                Success = 0x110000,
                /// <summary>Null</summary>
                Null = 0x80110001,

                /// <summary>Preparsed data is invalid</summary>
                InvalidPreparsedData = 0xc0110001,
                /// <summary>Report type is invalid</summary>
                InvalidReportType = 0xc0110002,
                /// <summary>Report length (in bytes) is incorrect</summary>
                InvalidReportLength = 0xc0110003,
                /// <summary>Usage is invalid</summary>
                UsageNotFound = 0xc0110004,
                /// <summary>Value is outside lofical minimum/maximum range</summary>
                ValueOutOfRange = 0xc0110005,
                /// <summary>Logical minimum or logical maximum is incorrect</summary>
                BadLogPhyValues = 0xc0110006,
                /// <summary>Byte length of buffer is too small for report</summary>
                BufferTooSmall = 0xc0110007,
                /// <summary>internal error occured</summary>
                InternallError = 0xc0110008,
                /// <summary>translation expected by I8042 device was not found</summary>
                I8042TransNotKnown = 0xc0110009,
                /// <summary>Report ID did not match expected report ID</summary>
                IncompatibleReportId = 0xc011000A,
                /// <summary>
                /// These members have no summary.
                /// </summary>
                NotValueArray = 0xc011000B,
                IsValueArray = 0xc011000C,
                DataIndexNotFound = 0xc011000D,
                DataIndexOutOfRange = 0xc011000E,
                /// <summary>Button is unpressed when zero expected</summary>
                ButtonNotPressed = 0xc011000F,
                /// <summary>No report of specified type and ID is defined</summary>
                ReportDoesNotExist = 0xc0110010,
                NotImplemented = 0xc0110020,
            }

            /// <summary>
            /// Single-usage view of the 16-byte union: each meaningful short is followed by a
            /// reserved short.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct Hid_NotRange
            {
                public readonly short Usage;
                public readonly short Reserved1;
                public readonly short StringIndex;
                public readonly short Reserved2;
                public readonly short DesignatorIndex;
                public readonly short Reserved3;
                public readonly short DataIndex;
                public readonly short Reserved4;
            }

            /// <summary>
            /// Range view of the same 16 bytes, with min and max pairs in the positions the
            /// single-usage view uses for a value and its reserved partner.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct Hid_Range
            {
                public readonly short UsageMin;
                public readonly short UsageMax;
                public readonly short StringMin;
                public readonly short StringMax;
                public readonly short DesignatorMin;
                public readonly short DesignatorMax;
                public readonly short DataIndexMin;
                public readonly short DataIndexMax;
            }
        }
        #endregion
    }
}
