/*
 * Keeps the NanoTrak status flags as single bits of the Status word from StatusBase, and holds the
 * numeric readings as public fields. Each bool property reads and writes its bit through IsSet and
 * Set. Bits 0 to 6 cover tracking and range, and bits 16, 17, 26 to 29 and 31 cover the channels.
 * NanoTrakSimulator writes these flags and fields and copies them into the structs it publishes.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericNanoTrak
{
    /// <summary>
    ///   NanoTrakStatus is a utility class used to simplify the reporting of device status via Status Bits.
    /// </summary>
    public class NanoTrakStatus : StatusBase
    {
        /// <summary>
        /// Every mask has exactly one bit set, so each property changes only its own flag.
        /// </summary>
        private const uint TrackingMask = 0x00000001; // bit 0
        private const uint TrackingWithSignalMask = 0x00000002; // bit 1
        private const uint TrackingAOnlyMask = 0x00000004; // bit 2
        private const uint TrackingBOnlyMask = 0x00000008; // bit 3
        private const uint AutoRangingMask = 0x00000010; // bit 4
        private const uint UnderReadingdMask = 0x00000020; // bit 5
        private const uint OverReadingMask = 0x00000040; // bit 6

        private const uint ChannelAConnectedMask = 0x00010000; // bit 16
        private const uint ChannelBConnectedMask = 0x00020000; // bit 17
        private const uint ChannelAEnabledMask = 0x04000000; // bit 26
        private const uint ChannelBEnabledMask = 0x08000000; // bit 27
        private const uint ChannelAClosedLoopMask = 0x10000000; // bit 28
        private const uint ChannelBClosedLoopMask = 0x20000000; // bit 29
        private const uint ChannelEnabledMask = 0x80000000; // bit 31


        /// <summary>
        /// NanoTrakSimulator writes these fields: positions and readings from generator callbacks,
        /// the others from stored parameters. UpdateStatus copies them out.
        /// </summary>
        public ushort _positionX;
        public ushort _positionY;
        public ushort _circleDiameter;
        public float _absoluteReading;
        public ushort _relativeReading;
        public NT_TIARange _selectedRange;
        public NT_UnderOrOver _underOrOverRead;
        public short _tiaGain;
        public ushort _phaseCompensationX;
        public ushort _phaseCompensationY;

        public NanoTrakStatus()
        {
            // Only the channel-enable bit is set here; the simulator's object initializer then
            // sets the tracking and range bits.
            ChannelEnabled = true;
        }

        public NanoTrakStatus(NanoTrakStatus status)
        {
            // Copies only the status word; the numeric fields keep their zero defaults.
            Status = status.Status;
        }

        public bool Tracking
        {
            get { return IsSet(TrackingMask); }
            set { Set(TrackingMask, value); }
        }

        public bool TrackingWithSignal
        {
            get { return IsSet(TrackingWithSignalMask); }
            set { Set(TrackingWithSignalMask, value); }
        }

        public bool TrackingAOnly
        {
            get { return IsSet(TrackingAOnlyMask); }
            set { Set(TrackingAOnlyMask, value); }
        }

        public bool TrackingBOnly
        {
            get { return IsSet(TrackingBOnlyMask); }
            set { Set(TrackingBOnlyMask, value); }
        }

        public bool AutoRanging
        {
            get { return IsSet(AutoRangingMask); }
            set { Set(AutoRangingMask, value); }
        }

        public bool UnderReading
        {
            get { return IsSet(UnderReadingdMask); }
            set { Set(UnderReadingdMask, value); }
        }

        public bool OverReading
        {
            get { return IsSet(OverReadingMask); }
            set { Set(OverReadingMask, value); }
        }

        public bool ChannelAConnected
        {
            get { return IsSet(ChannelAConnectedMask); }
            set { Set(ChannelAConnectedMask, value); }
        }

        public bool ChannelBConnected
        {
            get { return IsSet(ChannelBConnectedMask); }
            set { Set(ChannelBConnectedMask, value); }
        }

        public bool ChannelAEnabled
        {
            get { return IsSet(ChannelAEnabledMask); }
            set { Set(ChannelAEnabledMask, value); }
        }

        public bool ChannelBEnabled
        {
            get { return IsSet(ChannelBEnabledMask); }
            set { Set(ChannelBEnabledMask, value); }
        }

        public bool ChannelAClosedLoop
        {
            get { return IsSet(ChannelAClosedLoopMask); }
            set { Set(ChannelAClosedLoopMask, value); }
        }

        public bool ChannelBClosedLoop
        {
            get { return IsSet(ChannelBClosedLoopMask); }
            set { Set(ChannelBClosedLoopMask, value); }
        }

        /// <summary>
        /// Bit 31, the one SetChannelEnabled in the simulator toggles.
        /// </summary>
        public bool ChannelEnabled
        {
            get { return IsSet(ChannelEnabledMask); }
            set { Set(ChannelEnabledMask, value); }
        }
    }
}
