// Stands in for the generic piezo native library: the piezo channel behind each piezo controller
// (output voltage, position, status bits, control mode, loop constants, waveform table) and the
// settings blocks that the piezo and strain gauge settings classes point into. A piezo keeps what
// is set and reports it back: output and position take the value set (in counts of 32767 to full
// scale), zeroing zeroes the position and marks the channel zeroed, enable and disable flip the state.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace std
{
    /// <summary>Piezo configuration handle.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeCellM
    {
    }

    /// <summary>Strain gauge configuration handle.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeCellN
    {
    }

    /// <summary>Strain gauge settings handle.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct ci
    {
    }

    /// <summary>Piezo settings handle.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeSettingsHandle
    {
    }
}

namespace Thorlabs.MotionControl.GenericPiezo
{
    /// <summary>
    /// Keeps one in-memory piezo record per serial number and channel. The record is created on the
    /// first Open with its voltage limit, its travel and two settings blocks. Each Open hands out a
    /// new handle through NativeModule.Alloc, and the other methods look the id up, throwing
    /// InvalidOperationException for an id that is unknown or released. Set calls write the record
    /// under its lock: output and position follow each other (a negative output leaves the position
    /// at 0), zeroing clears both and sets the zeroed bit, and modes 2 and 4 set the closed loop
    /// bit. After each move by a record whose maximum voltage is not 0, every record whose maximum
    /// voltage is 0 on the same channel number takes its position, whatever its serial number.
    /// Settings blocks are unmanaged, never freed, and their item pointers aim at data inside the
    /// same block, so copies move only the data; id 0 opens a fresh block of defaults.
    /// </summary>
    public unsafe struct CControlSettingsItem
    {
        public CControlSettings* pData;

        public struct CControlSettings
        {
            public decimal voltageStepSize;
            public decimal percentageStepSize;
            public decimal positionStepSize;
        }
    }

    public unsafe struct CDisplaySettingsItem
    {
        public CDisplaySettings* pData;

        public struct CDisplaySettings
        {
            public short displayIntensity;
        }
    }

    public unsafe struct CFeedbackLoopSettingsItem
    {
        public CFeedbackLoopSettings* pData;

        public struct CFeedbackLoopSettings
        {
            public short proportionalIndex;
            public short integralIndex;
        }
    }

    public unsafe struct CInputSourceSettingsItem
    {
        public CInputSourceSettings* pData;

        public struct CInputSourceSettings
        {
            public short source;
        }
    }

    public unsafe struct CHubInputSourceSettingsItem
    {
        public CHubInputSourceSettings* pData;

        public struct CHubInputSourceSettings
        {
            public short hubInputModes;
        }
    }

    public unsafe struct COutputVoltageRangeSettingsItem
    {
        public COutputVoltageRangeSettings* pData;

        public struct COutputVoltageRangeSettings
        {
            public decimal maxOutputVoltage;
        }
    }

    public unsafe struct CKCubeMMISettingsItem
    {
        public CKCubeMMISettings* pData;

        public struct CKCubeMMISettings
        {
            public short joystickMode;
            public short wheelAdjustRate;
            public int voltageStep;
            public short directionSense;
            public int presetVoltage1;
            public int presetVoltage2;
            public short displayIntensity;
            public short displayTimeout;
            public short displayDimIntensity;
        }
    }

    public unsafe struct CKCubeTriggerConfigSettingsItem
    {
        public CKCubeTriggerConfigSettings* pData;

        public struct CKCubeTriggerConfigSettings
        {
            public short trigger1Mode;
            public short trigger1Polarity;
            public short trigger2Mode;
            public short trigger2Polarity;
            public int lowerLimit;
            public int upperLimit;
            public short smoothingSamples;
        }
    }

    public unsafe struct CPPCIOSettingsItem
    {
        public CPPCIOSettings* pData;

        public struct CPPCIOSettings
        {
            public short controlSource;
            public short monitorOutputSignal;
            public short monitorOutputBandwidth;
            public short feedbackSource;
            public short displayIntensity;
            public short invertFeedback;
        }
    }

    public unsafe struct CDisplayModeSettingItem
    {
        public CDisplayModeSetting* pData;

        public struct CDisplayModeSetting
        {
            public short displayMode;
        }
    }

    public unsafe struct CAnalogOutputSettingsItem
    {
        public CAnalogOutputSettings* pData;

        public struct CAnalogOutputSettings
        {
            public short analougeOutput;
        }
    }

    public unsafe struct CForceCalibrationSettingsItem
    {
        public CForceCalibrationSettings* pData;

        public struct CForceCalibrationSettings
        {
            public decimal forceCalib;
            public short forceEnabled;
        }
    }

    /// <summary>The settings block of a piezo channel: each item points at its data in the same block.</summary>
    public unsafe struct CPiezoSettings
    {
        public CControlSettingsItem Control;
        public CDisplaySettingsItem Display;
        public CFeedbackLoopSettingsItem FeedbackLoop;
        public CInputSourceSettingsItem InputSource;
        public COutputVoltageRangeSettingsItem OutputVoltageRange;
        public CKCubeMMISettingsItem KCubeMMI;
        public CKCubeTriggerConfigSettingsItem KCubeTriggerConfig;
        public CKCubeMMISettingsItem.CKCubeMMISettings KCubeMMIData;
        public CKCubeTriggerConfigSettingsItem.CKCubeTriggerConfigSettings KCubeTriggerConfigData;
        public CControlSettingsItem.CControlSettings ControlData;
        public CDisplaySettingsItem.CDisplaySettings DisplayData;
        public CFeedbackLoopSettingsItem.CFeedbackLoopSettings FeedbackLoopData;
        public CInputSourceSettingsItem.CInputSourceSettings InputSourceData;
        public COutputVoltageRangeSettingsItem.COutputVoltageRangeSettings OutputVoltageRangeData;
        public CForceCalibrationSettingsItem ForceCalibration;
        public CForceCalibrationSettingsItem.CForceCalibrationSettings ForceCalibrationData;
        public CPPCIOSettingsItem PPCIO;
        public CPPCIOSettingsItem.CPPCIOSettings PPCIOData;
    }

    /// <summary>The settings block of a strain gauge channel.</summary>
    public unsafe struct CStrainGaugeSettings
    {
        public CDisplaySettingsItem Display;
        public CDisplayModeSettingItem DisplayMode;
        public CAnalogOutputSettingsItem AnalogOutput;
        public CKCubeMMISettingsItem KCubeMMI;
        public CKCubeTriggerConfigSettingsItem KCubeTriggerConfig;
        public CKCubeMMISettingsItem.CKCubeMMISettings KCubeMMIData;
        public CKCubeTriggerConfigSettingsItem.CKCubeTriggerConfigSettings KCubeTriggerConfigData;
        public CDisplaySettingsItem.CDisplaySettings DisplayData;
        public CDisplayModeSettingItem.CDisplayModeSetting DisplayModeData;
        public CAnalogOutputSettingsItem.CAnalogOutputSettings AnalogOutputData;
        public CForceCalibrationSettingsItem ForceCalibration;
        public CForceCalibrationSettingsItem.CForceCalibrationSettings ForceCalibrationData;
    }

    /// <summary>
    /// The piezo table. A handle is an unmanaged block whose first 8 bytes hold an id into the
    /// native module's table; a piezo stays with its serial number and channel.
    /// </summary>
    public static unsafe class NativePiezo
    {
        public const short FullScale = 32767;
        public const uint ActuatorFitted = 0x01, Zeroed = 0x10, Zeroing = 0x20, FeedbackConnected = 0x100, ClosedLoop = 0x400, Enabled = 0x80000000;

        private class Block<T> where T : unmanaged
        {
            // Never freed: the settings wrappers keep this pointer for as long as they live.
            public readonly T* Ptr = (T*)Marshal.AllocHGlobal(sizeof(T));
        }

        private class Piezo
        {
            public short Channel;
            public short Output;
            public short Position;
            public uint Status = ActuatorFitted | Enabled;
            public short Mode = 1;
            public short MaxVoltage;
            public ushort MaxTravel;
            public short Source;
            public short Proportional;
            public short Integral;
            public object WaveParams;
            public object TriggerConfigParams;
            public bool FrontPanelLocked;
            public readonly Dictionary<short, ushort> WaveSamples = new Dictionary<short, ushort>();
            public Block<CPiezoSettings> Settings;
            public Block<CStrainGaugeSettings> StrainGaugeSettings;
        }

        private static readonly Dictionary<string, Piezo> _piezos = new Dictionary<string, Piezo>();

        /// <summary>
        /// Opens the piezo of a device channel. The first open fixes its maximum output voltage
        /// (tenths of a volt) and its travel (tenths of a micron, 0 without a position sensor).
        /// </summary>
        public static IntPtr Open(string serialNo, short channel, short maxVoltage, ushort maxTravel)
        {
            Piezo piezo;
            lock (_piezos)
            {
                string key = serialNo + "/" + channel;
                if (!_piezos.TryGetValue(key, out piezo))
                {
                    piezo = new Piezo { Channel = channel, MaxVoltage = maxVoltage, MaxTravel = maxTravel };
                    if (maxTravel > 0)
                    {
                        piezo.Status |= FeedbackConnected;
                    }
                    piezo.Settings = NewPiezoSettings(maxVoltage / 10m);
                    piezo.StrainGaugeSettings = NewStrainGaugeSettings();
                    _piezos.Add(key, piezo);
                }
            }
            return NativeModule.Alloc(piezo);
        }

        private static Piezo Get(long id)
        {
            Piezo piezo = NativeModule.Target(id) as Piezo;
            if (piezo == null)
            {
                throw new InvalidOperationException("No piezo " + id);
            }
            return piezo;
        }

        public static uint GetStatusBits(long id)
        {
            return Get(id).Status;
        }

        public static short GetOutputVoltage(long id)
        {
            return Get(id).Output;
        }

        /// <summary>Sets the output; the actuator follows it, so the position takes the same counts.</summary>
        public static void SetOutputVoltage(long id, short counts)
        {
            Piezo piezo = Get(id);
            lock (piezo)
            {
                piezo.Output = counts;
                piezo.Position = Math.Max(counts, (short)0);
            }
            MoveStage(piezo);
        }

        /// <summary>
        /// A strain gauge (a piezo opened without an output) reads the stage that the piezo outputs on
        /// its channel number drive.
        /// </summary>
        private static void MoveStage(Piezo drive)
        {
            lock (_piezos)
            {
                foreach (Piezo gauge in _piezos.Values)
                {
                    if (gauge.MaxVoltage == 0 && gauge.Channel == drive.Channel && drive.MaxVoltage != 0)
                    {
                        gauge.Position = drive.Position;
                    }
                }
            }
        }

        public static short GetPosition(long id)
        {
            return Get(id).Position;
        }

        /// <summary>Sets the position; the output is driven to the same counts.</summary>
        public static void SetPosition(long id, short counts)
        {
            Piezo piezo = Get(id);
            lock (piezo)
            {
                piezo.Position = counts;
                piezo.Output = counts;
            }
            MoveStage(piezo);
        }

        public static short GetMaxOutputVoltage(long id)
        {
            return Get(id).MaxVoltage;
        }

        public static void SetMaxOutputVoltage(long id, short maxVoltage)
        {
            Get(id).MaxVoltage = maxVoltage;
        }

        public static ushort GetMaxTravel(long id)
        {
            return Get(id).MaxTravel;
        }

        public static void SetZero(long id)
        {
            Piezo piezo = Get(id);
            lock (piezo)
            {
                piezo.Position = 0;
                piezo.Output = 0;
                piezo.Status = (piezo.Status & ~Zeroing) | Zeroed;
            }
            MoveStage(piezo);
        }

        public static short GetPositionControlMode(long id)
        {
            return Get(id).Mode;
        }

        public static void SetPositionControlMode(long id, short mode)
        {
            Piezo piezo = Get(id);
            lock (piezo)
            {
                piezo.Mode = mode;
                piezo.Status = mode == 2 || mode == 4 ? piezo.Status | ClosedLoop : piezo.Status & ~ClosedLoop;
            }
        }

        public static short GetVoltageSource(long id)
        {
            return Get(id).Source;
        }

        public static void SetVoltageSource(long id, short source)
        {
            Get(id).Source = source;
        }

        public static void GetFeedbackLoopPIconsts(long id, out short proportional, out short integral)
        {
            Piezo piezo = Get(id);
            proportional = piezo.Proportional;
            integral = piezo.Integral;
        }

        public static void SetFeedbackLoopPIconsts(long id, short proportional, short integral)
        {
            Piezo piezo = Get(id);
            lock (piezo)
            {
                piezo.Proportional = proportional;
                piezo.Integral = integral;
            }
        }

        public static void SetLUTwaveParams(long id, object waveParams)
        {
            Get(id).WaveParams = waveParams;
        }

        /// <summary>The control source of the IO settings the piezo runs with.</summary>
        public static short GetIOControlSource(long id)
        {
            return Get(id).Settings.Ptr->PPCIOData.controlSource;
        }

        public static void SetIOControlSource(long id, short source)
        {
            Get(id).Settings.Ptr->PPCIOData.controlSource = source;
        }

        public static bool GetFrontPanelLocked(long id)
        {
            return Get(id).FrontPanelLocked;
        }

        public static void SetFrontPanelLocked(long id, bool locked)
        {
            Get(id).FrontPanelLocked = locked;
        }

        public static object GetTriggerConfigParams(long id)
        {
            return Get(id).TriggerConfigParams;
        }

        public static void SetTriggerConfigParams(long id, object triggerConfigParams)
        {
            Get(id).TriggerConfigParams = triggerConfigParams;
        }

        public static void SetLUTwaveSample(long id, short index, ushort value)
        {
            Piezo piezo = Get(id);
            lock (piezo)
            {
                piezo.WaveSamples[index] = value;
            }
        }

        public static void Enable(long id, bool enable)
        {
            Piezo piezo = Get(id);
            lock (piezo)
            {
                piezo.Status = enable ? piezo.Status | Enabled : piezo.Status & ~Enabled;
            }
        }

        private static Block<CPiezoSettings> NewPiezoSettings(decimal maxOutputVoltage)
        {
            var block = new Block<CPiezoSettings>();
            CPiezoSettings* s = block.Ptr;
            *s = default(CPiezoSettings);
            s->Control.pData = &s->ControlData;
            s->Display.pData = &s->DisplayData;
            s->FeedbackLoop.pData = &s->FeedbackLoopData;
            s->InputSource.pData = &s->InputSourceData;
            s->OutputVoltageRange.pData = &s->OutputVoltageRangeData;
            s->ControlData.voltageStepSize = 0.1M;
            s->ControlData.percentageStepSize = 0.1M;
            s->ControlData.positionStepSize = 0.1M;
            s->DisplayData.displayIntensity = 100;
            s->OutputVoltageRangeData.maxOutputVoltage = maxOutputVoltage;
            s->ForceCalibration.pData = &s->ForceCalibrationData;
            s->ForceCalibrationData.forceCalib = 30M;
            KCubeDefaults(&s->KCubeMMI, &s->KCubeMMIData, &s->KCubeTriggerConfig, &s->KCubeTriggerConfigData);
            // IO of an integrated precision piezo: software control, raw position monitor output
            // unfiltered, bright display, strain gauge feedback.
            s->PPCIO.pData = &s->PPCIOData;
            s->PPCIOData.monitorOutputSignal = 2;
            s->PPCIOData.monitorOutputBandwidth = 1;
            s->PPCIOData.feedbackSource = 1;
            s->PPCIOData.displayIntensity = 1;
            return block;
        }

        private static Block<CStrainGaugeSettings> NewStrainGaugeSettings()
        {
            var block = new Block<CStrainGaugeSettings>();
            CStrainGaugeSettings* s = block.Ptr;
            *s = default(CStrainGaugeSettings);
            s->Display.pData = &s->DisplayData;
            s->DisplayMode.pData = &s->DisplayModeData;
            s->AnalogOutput.pData = &s->AnalogOutputData;
            s->DisplayData.displayIntensity = 100;
            s->DisplayModeData.displayMode = 1;
            s->AnalogOutputData.analougeOutput = 1;
            s->ForceCalibration.pData = &s->ForceCalibrationData;
            s->ForceCalibrationData.forceCalib = 30M;
            KCubeDefaults(&s->KCubeMMI, &s->KCubeMMIData, &s->KCubeTriggerConfig, &s->KCubeTriggerConfigData);
            return block;
        }

        /// <summary>The KCube front panel and trigger ports as a new cube has them.</summary>
        private static void KCubeDefaults(CKCubeMMISettingsItem* mmi, CKCubeMMISettingsItem.CKCubeMMISettings* mmiData, CKCubeTriggerConfigSettingsItem* trigger, CKCubeTriggerConfigSettingsItem.CKCubeTriggerConfigSettings* triggerData)
        {
            mmi->pData = mmiData;
            trigger->pData = triggerData;
            mmiData->joystickMode = 3;
            mmiData->wheelAdjustRate = 2;
            mmiData->voltageStep = 100;
            mmiData->directionSense = 1;
            mmiData->displayIntensity = 60;
            mmiData->displayTimeout = 10;
            mmiData->displayDimIntensity = 2;
            triggerData->trigger1Polarity = 1;
            triggerData->trigger2Polarity = 1;
            triggerData->lowerLimit = -32768;
            triggerData->upperLimit = 32767;
            triggerData->smoothingSamples = 100;
        }

        /// <summary>A handle to the piezo's own settings, or to a new block of defaults for id 0.</summary>
        public static IntPtr OpenSettings(long id)
        {
            return NativeModule.Alloc(id == 0 ? NewPiezoSettings(75M) : Get(id).Settings);
        }

        /// <summary>A handle to the piezo's strain gauge settings, or to a new block of defaults for id 0.</summary>
        public static IntPtr OpenStrainGaugeSettings(long id)
        {
            return NativeModule.Alloc(id == 0 ? NewStrainGaugeSettings() : Get(id).StrainGaugeSettings);
        }

        public static CPiezoSettings* Settings(long settingsId)
        {
            return ((Block<CPiezoSettings>)NativeModule.Target(settingsId)).Ptr;
        }

        public static CStrainGaugeSettings* StrainGaugeSettings(long settingsId)
        {
            return ((Block<CStrainGaugeSettings>)NativeModule.Target(settingsId)).Ptr;
        }

        /// <summary>Copies the data of one piezo settings block into another; the item pointers stay.</summary>
        public static void CopySettings(long fromId, long toId)
        {
            CPiezoSettings* from = Settings(fromId);
            CPiezoSettings* to = Settings(toId);
            if (from != to)
            {
                to->ControlData = from->ControlData;
                to->DisplayData = from->DisplayData;
                to->FeedbackLoopData = from->FeedbackLoopData;
                to->InputSourceData = from->InputSourceData;
                to->OutputVoltageRangeData = from->OutputVoltageRangeData;
                to->ForceCalibrationData = from->ForceCalibrationData;
                to->KCubeMMIData = from->KCubeMMIData;
                to->KCubeTriggerConfigData = from->KCubeTriggerConfigData;
                to->PPCIOData = from->PPCIOData;
            }
        }

        /// <summary>Copies the data of one strain gauge settings block into another.</summary>
        public static void CopyStrainGaugeSettings(long fromId, long toId)
        {
            CStrainGaugeSettings* from = StrainGaugeSettings(fromId);
            CStrainGaugeSettings* to = StrainGaugeSettings(toId);
            if (from != to)
            {
                to->DisplayData = from->DisplayData;
                to->DisplayModeData = from->DisplayModeData;
                to->AnalogOutputData = from->AnalogOutputData;
                to->ForceCalibrationData = from->ForceCalibrationData;
            }
        }
    }
}
