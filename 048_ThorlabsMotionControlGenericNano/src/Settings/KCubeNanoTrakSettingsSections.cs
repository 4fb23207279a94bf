/*
 * Gives typed access to the K-Cube NanoTrak's own settings: enums for its IO, trigger, panel and
 * feedback options, and section classes that read and write the K-Cube part of the native settings
 * block through pointers. KCubeNanoTrakDeviceSettings looks the block up on each property access
 * and builds a fresh section over the KCubeData area, the IO item or the tracking item. The
 * sections keep no copies, so every setter writes its native field at once. The K-Cube diameter
 * table and tracking section convert between K-Cube and generic TIA ranges by casting, which keeps
 * the numbers unchanged, and they store the table through the generic tracking code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericNanoTrak;
using Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters
{
    /// <summary>
    /// The K-Cube NanoTrak's IO ranges and routings.
    /// </summary>
    public class KIOSettings
    {
        public enum LowVoltageRanges : ushort
        {
            [StringValue("0 to 5 V")]
            ZeroTo5V = 1,
            [StringValue("0 to 10 V")]
            VOLTS100 = 2,
        }

        public enum LowVoltageOutputRoutings : ushort
        {
            [StringValue("Off")]
            Off = 0,
            [StringValue("IO1 Only")]
            VOLTS75 = 1,
        }

        /// <summary>
        /// Channel 1 marks 150 V with 0x0001 and channel 2 with 0x0010, so the two values sit in
        /// different bits, though each is written to its own field.
        /// </summary>
        public enum CH1HighVoltageRanges : ushort
        {
            [StringValue("75 V")]
            VOLTS75 = 0x0000,
            [StringValue("150 V")]
            VOLTS150 = 0x0001,
        }

        public enum CH2HighVoltageRanges : ushort
        {
            [StringValue("75 V")]
            VOLTS75 = 0x0000,
            [StringValue("150 V")]
            VOLTS150 = 0x0010,
        }

        public enum SignalInputRoutings : ushort
        {
            [StringValue("No Input / Input Disabled")]
            NO_INPUT_OR_INPUT_DISABLED = 0x0000,
            [StringValue("X: CH1, Y: CH2")]
            X_CH1_Y_CH2 = 0x0001,
        }

        /// <summary>
        /// The output routing uses bit 0x0010 while the input routing above uses 0x0001, matching
        /// the split between the two high-voltage range enums.
        /// </summary>
        public enum SignalOutputRoutings : ushort
        {
            [StringValue("No Output / Trigger In Only")]
            NO_OUTPUT_OR_TRIGin_ONLY = 0x0000,
            [StringValue("X: CH1, Y: CH2, CH1")]
            X_CH1_Y_CH2_CH1 = 0x0010,
        }

        public enum InputACBoost : ushort
        {
            [StringValue("Inactive")]
            INACTIVE = 0x0000,
            [StringValue("Active")]
            ACTIVE = 0x0100,
        }
    }

    /// <summary>
    /// The feedback mode of a K-Cube NanoTrak's feedback loop.
    /// </summary>
    public enum FeedbackModeTypes : ushort
    {
        [StringValue("Slow")]
        Slow = 1,
        [StringValue("Fast")]
        Fast = 2,
    }
}

namespace Thorlabs.MotionControl.GenericNanoTrakCLI.Settings
{
    /// <summary>
    /// The K-Cube NanoTrak's IO section: the IO settings of every NanoTrak with the K-Cube's own
    /// feedback sources, IO1 units, ranges and routings.
    /// </summary>
    public unsafe class HighVoltageIOSettingsSettings : IOSettingsSettings
    {
        /// <summary>
        /// Points at the IO item's data as returned by the item's Settings(). The base class is
        /// given the item itself.
        /// </summary>
        private readonly CIOSettingsItem.CIOSettings* _pIOData;
        /// <summary>
        /// The K-Cube-only fields (IO1 unit and user unit, voltage ranges, routings and input
        /// boost) live in this separate area of the block.
        /// </summary>
        private readonly CKCubeSettings* _pKCube;

        /// <summary>
        /// This enum hides the base one, and InputSource hides the base property. Code that holds
        /// this object as IOSettingsSettings still sees the base enum and property.
        /// </summary>
        public new enum FeedbackSources
        {
            [StringValue("TIA Board")]
            TIABoard = 1,
            [StringValue("IO1 0-15.0V BNC")]
            IO1_0_150VBNC = 2,
            [StringValue("External")]
            External = 3,
            [StringValue("Sum - Delta")]
            SumMinusDelta = 4,
        }

        public enum IO1Units
        {
            [StringValue("Volts")]
            Volts = 0,
            [StringValue("% Full Range")]
            Percent = 1,
            [StringValue("User Defined")]
            User = 2,
        }

        public HighVoltageIOSettingsSettings(CIOSettingsItem* pSettings, CKCubeSettings* pKCube) : base(pSettings)
        {
            _pIOData = pSettings->Settings();
            _pKCube = pKCube;
        }

        /// <summary>
        /// The enum value is written straight to signalInput and is cast back on read without a
        /// check.
        /// </summary>
        public new FeedbackSources InputSource
        {
            get { return (FeedbackSources)_pIOData->signalInput; }
            set { _pIOData->signalInput = (ushort)value; }
        }

        public IO1Units IO1Unit
        {
            get { return (IO1Units)_pKCube->io1Unit; }
            set { _pKCube->io1Unit = (ushort)value; }
        }

        /// <summary>The user's name for the IO1 unit, up to 15 characters.</summary>
        public string IO1UserUnit
        {
            // new string(char*) reads up to the first null character. The setter always leaves a
            // null at index 15, so that null bounds the result.
            get { return new string(_pKCube->io1UserUnit); }
            set
            {
                // A null name is stored as an empty one. Only the first 15 characters are kept and
                // the rest of the 16 slots are zeroed: "mV" becomes 'm', 'V' and fourteen nulls,
                // and a 20-character name loses its last 5 characters.
                string text = value ?? string.Empty;
                int length = Math.Min(text.Length, 15);
                for (int i = 0; i < 16; i++)
                {
                    _pKCube->io1UserUnit[i] = i < length ? text[i] : '\0';
                }
            }
        }

        public KIOSettings.LowVoltageRanges LowVoltageOutputRange
        {
            get { return (KIOSettings.LowVoltageRanges)_pKCube->lowVoltageRange; }
            set { _pKCube->lowVoltageRange = (ushort)value; }
        }

        public KIOSettings.LowVoltageOutputRoutings LowVoltageOutputRouting
        {
            get { return (KIOSettings.LowVoltageOutputRoutings)_pKCube->lowVoltageRouting; }
            set { _pKCube->lowVoltageRouting = (ushort)value; }
        }

        public KIOSettings.CH1HighVoltageRanges HighVoltageOutputRange1
        {
            get { return (KIOSettings.CH1HighVoltageRanges)_pKCube->highVoltageRange1; }
            set { _pKCube->highVoltageRange1 = (ushort)value; }
        }

        public KIOSettings.CH2HighVoltageRanges HighVoltageOutputRange2
        {
            get { return (KIOSettings.CH2HighVoltageRanges)_pKCube->highVoltageRange2; }
            set { _pKCube->highVoltageRange2 = (ushort)value; }
        }

        public KIOSettings.SignalInputRoutings SignalInputRoute
        {
            get { return (KIOSettings.SignalInputRoutings)_pKCube->signalInputRoute; }
            set { _pKCube->signalInputRoute = (ushort)value; }
        }

        public KIOSettings.SignalOutputRoutings SignalOutputRoute
        {
            get { return (KIOSettings.SignalOutputRoutings)_pKCube->signalOutputRoute; }
            set { _pKCube->signalOutputRoute = (ushort)value; }
        }

        public KIOSettings.InputACBoost InputBoost
        {
            get { return (KIOSettings.InputACBoost)_pKCube->inputBoost; }
            set { _pKCube->inputBoost = (ushort)value; }
        }
    }

    /// <summary>
    /// The K-Cube NanoTrak's panel: its wheel rate and display brightness.
    /// </summary>
    public unsafe class KCubeMMISettings
    {
        private readonly CKCubeSettings* _pKCube;

        public enum WheelAdjustRates : ushort
        {
            [StringValue("Low Speed")]
            LowSpeed = 0,
            [StringValue("Medium Speed")]
            MediumSpeed = 1,
            [StringValue("High Speed")]
            HighSpeed = 2,
        }

        public KCubeMMISettings(CKCubeSettings* pKCube)
        {
            _pKCube = pKCube;
        }

        public WheelAdjustRates WheelAdjustRate
        {
            get { return (WheelAdjustRates)_pKCube->wheelAdjustRate; }
            set { _pKCube->wheelAdjustRate = (ushort)value; }
        }

        /// <summary>The display brightness in percent.</summary>
        public int DisplayIntensity
        {
            // Whatever int is given is written as it is; nothing here clamps it to a percentage.
            get { return _pKCube->displayIntensity; }
            set { _pKCube->displayIntensity = value; }
        }

        /// <summary>The section may come from the device or the file: it is active when the file is used.</summary>
        public bool IsActiveSettings(DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            return settingsLoadOption == DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
        }
    }

    /// <summary>
    /// The K-Cube NanoTrak's two trigger ports: each one's mode and polarity.
    /// </summary>
    public unsafe class KCubeTriggerConfigSettings
    {
        private readonly CKCubeSettings* _pKCube;

        /// <summary>
        /// The input modes are numbered 0x01 to 0x03 and the output modes 0x0A and 0x0B. Each
        /// port's mode is stored in its own 16-bit field.
        /// </summary>
        public enum TriggerPortMode : ushort
        {
            [StringValue("Disabled")]
            DISABLED = 0x00,
            [StringValue("Trigger In")]
            TRIGGER_IN = 0x01,
            [StringValue("Trigger In - Track")]
            TRIGGER_IN_TRACK = 0x02,
            [StringValue("Trigger In - Home")]
            TRIGGER_IN_HOME = 0x03,
            [StringValue("Trigger Out")]
            TRIGGER_OUT = 0x0A,
            [StringValue("Trigger Out - Tracking Active")]
            TRIGGER_OUT_TRACKING = 0x0B,
        }

        public enum TriggerPolarity : ushort
        {
            [StringValue("Active High")]
            ACTIVE_HIGH = 0x01,
            [StringValue("Active Low")]
            ACTIVE_LOW = 0x02,
        }

        public KCubeTriggerConfigSettings(CKCubeSettings* pKCube)
        {
            _pKCube = pKCube;
        }

        public TriggerPortMode Trigger1Mode
        {
            get { return (TriggerPortMode)_pKCube->trigger1Mode; }
            set { _pKCube->trigger1Mode = (ushort)value; }
        }

        public TriggerPolarity Trigger1Polarity
        {
            get { return (TriggerPolarity)_pKCube->trigger1Polarity; }
            set { _pKCube->trigger1Polarity = (ushort)value; }
        }

        public TriggerPortMode Trigger2Mode
        {
            get { return (TriggerPortMode)_pKCube->trigger2Mode; }
            set { _pKCube->trigger2Mode = (ushort)value; }
        }

        public TriggerPolarity Trigger2Polarity
        {
            get { return (TriggerPolarity)_pKCube->trigger2Polarity; }
            set { _pKCube->trigger2Polarity = (ushort)value; }
        }

        /// <summary>The section may come from the device or the file: it is active when the file is used.</summary>
        public bool IsActiveSettings(DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            return settingsLoadOption == DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
        }
    }

    /// <summary>
    /// The K-Cube NanoTrak's feedback loop of each of its two channels.
    /// </summary>
    public unsafe class FeedbackLoopSettings
    {
        private readonly CKCubeSettings* _pKCube;

        public FeedbackLoopSettings(CKCubeSettings* pKCube)
        {
            _pKCube = pKCube;
        }

        /// <summary>The loop of channel 1 or 2; null for any other channel.</summary>
        public FeedbackLoopSettingsChannel GetData(int channel)
        {
            // Channels are numbered from 1 but stored from 0, so channel 1 uses slot 0 and channel
            // 2 uses slot 1. Any other number, including 0, returns null, so callers must check
            // the result before use.
            return channel == 1 || channel == 2 ? new FeedbackLoopSettingsChannel(_pKCube, channel - 1) : null;
        }

        /// <summary>The section may come from the device or the file: it is active when the file is used.</summary>
        public bool IsActiveSettings(DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            return settingsLoadOption == DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
        }

        /// <summary>
        /// Holds only the block pointer and the slot index. Each property reads or writes that slot
        /// of the per-channel arrays, so two objects for the same channel see each other's changes.
        /// </summary>
        public class FeedbackLoopSettingsChannel
        {
            private readonly CKCubeSettings* _pKCube;
            private readonly int _index;

            internal FeedbackLoopSettingsChannel(CKCubeSettings* pKCube, int index)
            {
                _pKCube = pKCube;
                _index = index;
            }

            public int IntegralIndex
            {
                get { return _pKCube->integralIndex[_index]; }
                set { _pKCube->integralIndex[_index] = value; }
            }

            public int ProportionalIndex
            {
                get { return _pKCube->proportionalIndex[_index]; }
                set { _pKCube->proportionalIndex[_index] = value; }
            }

            public FeedbackModeTypes FeedbackMode
            {
                get { return (FeedbackModeTypes)_pKCube->feedbackMode[_index]; }
                set { _pKCube->feedbackMode[_index] = (ushort)value; }
            }
        }
    }
}

namespace Thorlabs.MotionControl.GenericNanoTrakCLI.KCube
{
    using Thorlabs.MotionControl.GenericNanoTrakCLI.Settings;

    /// <summary>
    /// The settings of a K-Cube NanoTrak as its settings pages read and write them.
    /// </summary>
    public interface IKCubeNanoTrakDeviceSettings : INanoTrakDeviceSettings
    {
        HighVoltageIOSettingsSettings IOSettings { get; }

        new KCubeTrackingSettings Tracking { get; }

        KCubeMMISettings MMISettings { get; }

        KCubeTriggerConfigSettings TriggerConfigSettings { get; }

        FeedbackLoopSettings FeedbackLoop { get; }
    }

    public abstract partial class KCubeNanoTrakDeviceSettings : IKCubeNanoTrakDeviceSettings
    {
        /// <summary>
        /// Performs the same lookup as the base class's Block, repeated on every property access.
        /// </summary>
        private unsafe CNanoTrakSettings* KCubeBlock()
        {
            return NativeNanoTrak.Settings(*(long*)NativePtr());
        }

        public unsafe HighVoltageIOSettingsSettings IOSettings
        {
            // The IO item and the KCubeData area come from two separate lookups of the same
            // settings block.
            get { return new HighVoltageIOSettingsSettings(&KCubeBlock()->IO, &KCubeBlock()->KCubeData); }
        }

        /// <summary>
        /// Hides the base Tracking property. The table keyed by K-Cube range is seen only through
        /// this type or its interface; through NanoTrakDeviceSettings, the generic section is
        /// returned.
        /// </summary>
        public new unsafe KCubeTrackingSettings Tracking
        {
            get { return new KCubeTrackingSettings(&KCubeBlock()->Tracking); }
        }

        public unsafe KCubeMMISettings MMISettings
        {
            get { return new KCubeMMISettings(&KCubeBlock()->KCubeData); }
        }

        public unsafe KCubeTriggerConfigSettings TriggerConfigSettings
        {
            get { return new KCubeTriggerConfigSettings(&KCubeBlock()->KCubeData); }
        }

        public unsafe FeedbackLoopSettings FeedbackLoop
        {
            get { return new FeedbackLoopSettings(&KCubeBlock()->KCubeData); }
        }
    }
}

namespace Thorlabs.MotionControl.GenericNanoTrakCLI.KCube
{
    using KTIARange = KTIARangeParameters.KTIARange;
    using TIARange = TIARangeParameters.TIARange;

    /// <summary>
    /// The circle diameter of each K-Cube TIA range; the K-Cube's ranges have the numbers of the
    /// generic ranges they stand for.
    /// </summary>
    public class KCircleDiameterLUT : CircleDiameterLUT
    {
        /// <summary>
        /// Each K-Cube key is cast to the generic range with the same number; for example, Range1
        /// (3) becomes TIARange 3. The first element is cast the same way.
        /// </summary>
        public KCircleDiameterLUT(Dictionary<KTIARange, double> collection, KTIARange firstElement)
            : base(collection.ToDictionary(item => (TIARange)item.Key, item => item.Value), (TIARange)firstElement)
        {
        }

        public KCircleDiameterLUT(CircleDiameterLUT source) : base(source)
        {
        }

        /// <summary>
        /// Casts back by number. A generic range that no K-Cube member names comes back as an
        /// undefined KTIARange.
        /// </summary>
        public new KTIARange FirstElement()
        {
            return (KTIARange)base.FirstElement();
        }

        public new Dictionary<KTIARange, double> LookUpTable()
        {
            // ToDictionary builds a new dictionary on each call, so editing the result leaves this
            // table unchanged.
            return base.LookUpTable().ToDictionary(item => (KTIARange)item.Key, item => item.Value);
        }
    }

    /// <summary>
    /// The tracking section of a K-Cube NanoTrak: its diameter table is kept by K-Cube range.
    /// </summary>
    public class KCubeTrackingSettings : TrackingSettings
    {
        public unsafe KCubeTrackingSettings(CTrackingSettingsItem* pSettings) : base(pSettings)
        {
        }

        public new KCircleDiameterLUT LUTDiameters
        {
            // Wraps the generic table that is read from the block on each get.
            get { return new KCircleDiameterLUT(base.LUTDiameters); }
            // The base setter sees the value as a CircleDiameterLUT, so it calls the base
            // LookUpTable and FirstElement rather than the hiding ones. The mask and slots are
            // therefore written with generic range numbers.
            set { base.LUTDiameters = value; }
        }
    }
}
