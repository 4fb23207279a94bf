// Stands in for the generic NanoTrak native library: the tracking channel behind each NanoTrak
// controller (operating mode, circle parameters and position, TIA range and reading, gain, filter,
// feedback source) and the settings block that the NanoTrak settings classes point into. A NanoTrak
// keeps what is set and reports it back: homing the circle moves it to its home position, tracking
// modes set the tracking status bits, latch clears them; the signal comes from a beam model of the
// circle's position, and an XY scan takes that signal over the whole travel, line by line.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.GenericNanoTrak;

namespace std
{
    /// <summary>NanoTrak settings handle.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeDeviceSettings
    {
    }

    /// <summary>NanoTrak configuration handle.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeBlock16N
    {
    }

    /// <summary>NanoTrak status handle.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeStatusHandle
    {
    }

    /// <summary>Error record handed to the error callback.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeErrorInfo
    {
    }

    /// <summary>Status record handed to the status callback.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeStatusData
    {
    }
}

/// <summary>The settings data behind a NanoTrak settings item.</summary>
public static unsafe partial class Module1
{
    public static CControlModeSettingsItem.CControlModeSettings* GetControlModeData(CControlModeSettingsItem* pSettings)
    {
        return pSettings->pData;
    }

    public static CTrackingSettingsItem.CTrackingCircleSettings* GetCircleSettingsData(CTrackingSettingsItem* pSettings)
    {
        return pSettings->pCircle;
    }

    public static CTrackingSettingsItem.CTrackingMiscSettings* GetMiscSettingsData(CTrackingSettingsItem* pSettings)
    {
        return pSettings->pMisc;
    }
}

namespace Thorlabs.MotionControl.GenericNanoTrak
{
    public enum NT_TIARange : short
    {
        NT_TIARange1_3nA = 3,
        NT_TIARange2_10nA = 4,
        NT_TIARange3_30nA = 5,
        NT_TIARange4_100nA = 6,
        NT_TIARange5_300nA = 7,
        NT_TIARange6_1uA = 8,
        NT_TIARange7_3uA = 9,
        NT_TIARange8_10uA = 10,
        NT_TIARange9_30uA = 11,
        NT_TIARange10_100uA = 12,
        NT_TIARange11_300uA = 13,
        NT_TIARange12_1mA = 14,
        NT_TIARange13_3mA = 15,
        NT_TIARange14_10mA = 16,
    }

    public unsafe struct CControlModeSettingsItem
    {
        public CControlModeSettings* pData;

        public struct CControlModeSettings
        {
            public bool chan1Enable;
            public bool chan2Enable;
            public short controlMode;
        }
    }

    public unsafe struct CTrackingSettingsItem
    {
        public CTrackingCircleSettings* pCircle;
        public CTrackingMiscSettings* pMisc;

        public struct CTrackingCircleSettings
        {
            public double userDiameter;
            public double circleOscFrequency;
            public short diameterMode;
        }

        public unsafe struct CTrackingMiscSettings
        {
            public int loopGain;
            public double horzPhaseCompensation, vertPhaseCompensation, trackThreshold;
            public short lutFirstRange;
            public int lutRanges;
            public fixed double lutDiameters[16];
        }
    }

    public unsafe struct CDisplaySettingsItem
    {
        public CDisplaySettings* pData;

        public CDisplaySettings* Settings()
        {
            return pData;
        }

        public struct CDisplaySettings
        {
            public short brightness;
        }
    }

    public unsafe struct CGUISettingsItem
    {
        public CGUISettings* pData;

        public CGUISettings* Settings()
        {
            return pData;
        }

        public struct CGUISettings
        {
            public bool labels;
            public double horzIncrements, vertIncrements, calibration;
            public short displayUnits;
        }
    }

    public unsafe struct CHVAmplifierSettingsItem
    {
        public CHVAmplifierSettings* pData1;
        public CHVAmplifierSettings* pData2;

        public CHVAmplifierSettings* Settings(int channel)
        {
            return channel == 0 ? pData1 : pData2;
        }

        public struct CHVAmplifierSettings
        {
            public ushort currentLimit;
            public ushort lowPassFilter, feedbackSignal, triggerMode;
        }
    }

    public unsafe struct CIOSettingsItem
    {
        public CIOSettings* pData;
        public CUnitSettings* pUnit;

        public CIOSettings* Settings()
        {
            return pData;
        }

        public CUnitSettings* UnitSettings()
        {
            return pUnit;
        }

        public struct CIOSettings
        {
            public ushort signalInput;
            public ushort outputRange, outputRouting, smaUnit;
            public double outputCalibration, voltageCalibration;
        }

        public struct CUnitSettings
        {
            public ushort powerInputUnit;
        }
    }

    public unsafe struct CInputSignalAmplifierSettingsItem
    {
        public CInputSignalAmplifierSettings* pData;

        public CInputSignalAmplifierSettings* Settings()
        {
            return pData;
        }

        public struct CInputSignalAmplifierSettings
        {
            public ushort frequency;
            public short changeRangeMode;
            public int settleSamples;
            public double lowerRangeChangeLimit, upperRangeChangeLimit;
        }
    }

    /// <summary>The settings block of a NanoTrak: each item points at its data in the same block.</summary>
    public unsafe struct CNanoTrakSettings
    {
        public CGUISettingsItem GUI;
        public CInputSignalAmplifierSettingsItem InputAmplifier;
        public CTrackingSettingsItem Tracking;
        public CGUISettingsItem.CGUISettings GUIData;
        public CInputSignalAmplifierSettingsItem.CInputSignalAmplifierSettings InputAmplifierData;
        public CTrackingSettingsItem.CTrackingCircleSettings CircleData;
        public CTrackingSettingsItem.CTrackingMiscSettings MiscData;
        public CIOSettingsItem IO;
        public CIOSettingsItem.CIOSettings IOData;
        public CIOSettingsItem.CUnitSettings UnitData;
        public CHVAmplifierSettingsItem HVAmplifier;
        public CHVAmplifierSettingsItem.CHVAmplifierSettings HVAmplifier1Data;
        public CHVAmplifierSettingsItem.CHVAmplifierSettings HVAmplifier2Data;
        public CControlModeSettingsItem ControlMode;
        public CControlModeSettingsItem.CControlModeSettings ControlModeData;
        public CKCubeSettings KCubeData;
    }

    /// <summary>The sections only a K-Cube NanoTrak has: IO routing and ranges, MMI, triggers, feedback loops.</summary>
    public unsafe struct CKCubeSettings
    {
        public ushort lowVoltageRange, lowVoltageRouting, highVoltageRange1, highVoltageRange2;
        public ushort signalInputRoute, signalOutputRoute, inputBoost, io1Unit;
        public fixed char io1UserUnit[16];
        public ushort wheelAdjustRate;
        public int displayIntensity;
        public ushort trigger1Mode, trigger1Polarity, trigger2Mode, trigger2Polarity;
        public fixed int integralIndex[2];
        public fixed int proportionalIndex[2];
        public fixed ushort feedbackMode[2];
    }

    /// <summary>
    /// The NanoTrak table. A handle is an unmanaged block whose first 8 bytes hold an id into the
    /// native module's table; a NanoTrak stays with its serial number and channel.
    /// </summary>
    public static unsafe class NativeNanoTrak
    {
        public const uint Tracking = 0x01, TrackingWithSignal = 0x02, AutoRanging = 0x10;
        public const uint ChannelsConnected = 0x00030000, ChannelsEnabled = 0x000C0000;

        /// <summary>The values a NanoTrak keeps; circle and reading figures are in NanoTrak units and amps.</summary>
        public class Values
        {
            public uint Status = ChannelsConnected | ChannelsEnabled;
            public short Mode = 2;
            public double Threshold;
            public double HomeH = 5.0, HomeV = 5.0;
            public double PositionH = 5.0, PositionV = 5.0;
            /// <summary>The travel of the piezos on the horizontal and vertical outputs, in microns.</summary>
            public double MaxTravelH = 20.0, MaxTravelV = 20.0;
            public object CircleParams;
            public object CircleDiameterLUT;
            public object PhaseCompensation;
            public object LowPassFilters;
            public short RangeMode = 1;
            public short OddOrEven = 1;
            public short Range = (short)NT_TIARange.NT_TIARange5_300nA;
            /// <summary>The signal at the circle's position.</summary>
            public double Reading => ReadingAt(PositionH, PositionV);
            public short Gain;
            public ushort FeedbackSource = 1;
            public int LEDs;
            public double CircleDiameter;
            public bool FrontPanelLocked;

            /// <summary>The lines of the last XY scan taken so far, by line number.</summary>
            private readonly Dictionary<int, byte[]> _xyScanLines = new Dictionary<int, byte[]>();
            private DateTime _xyScanStarted;
            /// <summary>The next line the scan takes, or -1 when no scan runs.</summary>
            private int _xyScanNextLine = -1;

            /// <summary>The range the last XY scan was taken in.</summary>
            public short XYScanRange { get; private set; }

            /// <summary>The signal with the circle at (h, v): the stand-in beam is brightest (100 nA) at the middle of the travel (5, 5) and fades off it.</summary>
            private double ReadingAt(double h, double v)
            {
                return 100e-9 / (1 + (h - 5.0) * (h - 5.0) + (v - 5.0) * (v - 5.0));
            }

            /// <summary>
            /// Starts an XY scan of the 0 to 10 square in 96 x 96 points: one line (a horizontal
            /// position, its 96 points up the vertical travel) each XYScanLineTime, from line 95
            /// down to line 0. Each point holds the reading there as 0 to 255 of the range's full
            /// scale. The circle stays where it is.
            /// </summary>
            public void RequestXYScan()
            {
                lock (this)
                {
                    _xyScanLines.Clear();
                    XYScanRange = Range;
                    _xyScanStarted = DateTime.UtcNow;
                    _xyScanNextLine = XYScanPoints - 1;
                }
            }

            /// <summary>Ends the scan; the lines taken so far stay.</summary>
            public void StopXYScan()
            {
                lock (this)
                {
                    TakeXYScanLines();
                    _xyScanNextLine = -1;
                }
            }

            public bool IsXYScanning
            {
                get
                {
                    lock (this)
                    {
                        TakeXYScanLines();
                        return _xyScanNextLine >= 0;
                    }
                }
            }

            /// <summary>A line of the last scan, or null while it is not taken.</summary>
            public byte[] XYScanLine(int lineNo)
            {
                lock (this)
                {
                    TakeXYScanLines();
                    byte[] line;
                    return _xyScanLines.TryGetValue(lineNo, out line) ? (byte[])line.Clone() : null;
                }
            }

            /// <summary>Takes the lines whose time has come.</summary>
            private void TakeXYScanLines()
            {
                if (_xyScanNextLine < 0)
                {
                    return;
                }
                long taken = (DateTime.UtcNow - _xyScanStarted).Ticks / XYScanLineTime.Ticks;
                double fullScale = RangeFullScale[XYScanRange - (short)NT_TIARange.NT_TIARange1_3nA];
                while (_xyScanNextLine >= 0 && XYScanPoints - 1 - _xyScanNextLine < taken)
                {
                    var line = new byte[XYScanPoints];
                    for (int i = 0; i < XYScanPoints; i++)
                    {
                        double reading = ReadingAt(10.0 * _xyScanNextLine / (XYScanPoints - 1), 10.0 * i / (XYScanPoints - 1));
                        line[i] = (byte)Math.Round(255 * Math.Min(1.0, reading / fullScale));
                    }
                    _xyScanLines[_xyScanNextLine--] = line;
                }
            }
        }

        /// <summary>The points on each side of an XY scan, and the time one line of it takes.</summary>
        private const int XYScanPoints = 96;
        private static readonly TimeSpan XYScanLineTime = TimeSpan.FromMilliseconds(20);

        /// <summary>The full scale of each K-Cube TIA range (only the K-Cube scans), in amps, from Range1 (NT_TIARange1_3nA) up.</summary>
        private static readonly double[] RangeFullScale = { 5e-9, 16.6e-9, 50e-9, 166e-9, 500e-9, 1.66e-6, 5e-6, 16.6e-6, 50e-6, 166e-6, 500e-6, 1.66e-3, 5e-3 };

        private class Block
        {
            // Never freed: the settings wrappers keep this pointer for as long as they live.
            public readonly CNanoTrakSettings* Ptr = (CNanoTrakSettings*)Marshal.AllocHGlobal(sizeof(CNanoTrakSettings));

            public Block()
            {
                *Ptr = default(CNanoTrakSettings);
                Ptr->GUI.pData = &Ptr->GUIData;
                Ptr->InputAmplifier.pData = &Ptr->InputAmplifierData;
                Ptr->Tracking.pCircle = &Ptr->CircleData;
                Ptr->Tracking.pMisc = &Ptr->MiscData;
                Ptr->IO.pData = &Ptr->IOData;
                Ptr->IO.pUnit = &Ptr->UnitData;
                Ptr->IOData.signalInput = 1;
                Ptr->HVAmplifier.pData1 = &Ptr->HVAmplifier1Data;
                Ptr->HVAmplifier.pData2 = &Ptr->HVAmplifier2Data;
                Ptr->ControlMode.pData = &Ptr->ControlModeData;
                Ptr->GUIData.labels = true;
                Ptr->CircleData.userDiameter = 1.0;
                Ptr->MiscData.loopGain = 1;
                Ptr->KCubeData.wheelAdjustRate = 1;
                Ptr->KCubeData.displayIntensity = 60;
                Ptr->KCubeData.trigger1Polarity = 1;
                Ptr->KCubeData.trigger2Polarity = 1;
                Ptr->KCubeData.feedbackMode[0] = 1;
                Ptr->KCubeData.feedbackMode[1] = 1;
            }
        }

        private class NanoTrak
        {
            public readonly Values Values = new Values();
            public readonly Block Settings = new Block();
        }

        private static readonly Dictionary<string, NanoTrak> _nanoTraks = new Dictionary<string, NanoTrak>();

        public static IntPtr Open(string serialNo, short channel)
        {
            NanoTrak nanoTrak;
            lock (_nanoTraks)
            {
                string key = serialNo + "/" + channel;
                if (!_nanoTraks.TryGetValue(key, out nanoTrak))
                {
                    nanoTrak = new NanoTrak();
                    _nanoTraks.Add(key, nanoTrak);
                }
            }
            return NativeModule.Alloc(nanoTrak);
        }

        /// <summary>The values of an open NanoTrak; callers lock it while they change them.</summary>
        public static Values Get(long id)
        {
            NanoTrak nanoTrak = NativeModule.Target(id) as NanoTrak;
            if (nanoTrak == null)
            {
                throw new InvalidOperationException("No NanoTrak " + id);
            }
            return nanoTrak.Values;
        }

        /// <summary>Tracking modes set the tracking bit (and the single axis bits); latch clears them.</summary>
        public static void SetMode(long id, short mode)
        {
            Values values = Get(id);
            lock (values)
            {
                values.Mode = mode;
                values.Status &= ~0x0FU;
                if (mode >= 3)
                {
                    values.Status |= Tracking | (mode == 4 ? 0x04U : mode == 5 ? 0x08U : 0U);
                }
            }
        }

        public static void HomeCircle(long id)
        {
            Values values = Get(id);
            lock (values)
            {
                values.PositionH = values.HomeH;
                values.PositionV = values.HomeV;
            }
        }

        /// <summary>A handle to the NanoTrak's own settings, or to a new block of defaults for id 0.</summary>
        public static IntPtr OpenSettings(long id)
        {
            return NativeModule.Alloc(id == 0 ? new Block() : ((NanoTrak)NativeModule.Target(id)).Settings);
        }

        public static CNanoTrakSettings* Settings(long settingsId)
        {
            return ((Block)NativeModule.Target(settingsId)).Ptr;
        }

        /// <summary>Copies the data of one settings block into another; the item pointers stay.</summary>
        public static void CopySettings(long fromId, long toId)
        {
            CNanoTrakSettings* from = Settings(fromId);
            CNanoTrakSettings* to = Settings(toId);
            to->GUIData = from->GUIData;
            to->InputAmplifierData = from->InputAmplifierData;
            to->CircleData = from->CircleData;
            to->MiscData = from->MiscData;
            to->IOData = from->IOData;
            to->UnitData = from->UnitData;
            to->HVAmplifier1Data = from->HVAmplifier1Data;
            to->HVAmplifier2Data = from->HVAmplifier2Data;
            to->ControlModeData = from->ControlModeData;
            to->KCubeData = from->KCubeData;
        }
    }
}
