using System;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    /// <summary>
    /// What every NanoTrak status reports, whatever the device. The flags are read from the status
    /// bits as NanoTrakStatus reads them.
    /// </summary>
    public abstract class NanoTrakStatusBase
    {
        /// <summary>
        /// The values are those of NanoTrakStatus.OperatingModes; Latched, TrackAB, TrackA and TrackB
        /// name Latch, Tracking, HorizontalTracking and VerticalTracking.
        /// </summary>
        public enum OperatingModes
        {
            [StringValue("Undefined")] Undefined = 0,
            [StringValue("Piezo")] Piezo = 1,
            [StringValue("Latch")] Latch = 2,
            [StringValue("Latch")] Latched = Latch,
            [StringValue("Tracking")] Tracking = 3,
            [StringValue("Tracking")] TrackAB = Tracking,
            [StringValue("Horizontal tracking")] HorizontalTracking = 4,
            [StringValue("Horizontal tracking")] TrackA = HorizontalTracking,
            [StringValue("Vertical tracking")] VerticalTracking = 5,
            [StringValue("Vertical tracking")] TrackB = VerticalTracking,
            [StringValue("Circle move")] CircleMove = 6,
        }

        protected abstract uint StatusBits { get; }

        protected abstract TIAReading TIAReading { get; }

        protected abstract HVPosition Position { get; }

        protected abstract double Diameter { get; }

        protected abstract bool IsValid { get; }

        public uint Status => StatusBits;

        public TIAReading Reading => TIAReading;

        public HVPosition CirclePosition => Position;

        public double CircleDiameter => Diameter;

        public bool Valid => IsValid;

        public bool Tracking => (StatusBits & 0x01u) != 0;

        public bool TrackingWithSignal => (StatusBits & 0x02u) != 0;

        public bool TrackingAOnly => (StatusBits & 0x04u) != 0;

        public bool TrackingBOnly => (StatusBits & 0x08u) != 0;

        public bool AutoRanging => (StatusBits & 0x10u) != 0;

        /// <summary>
        /// Tracking without a signal above the threshold.
        /// </summary>
        public bool LowSignal => Tracking && !TrackingWithSignal;

        public OperatingModes OperatingMode
        {
            get
            {
                if (!Tracking)
                    return OperatingModes.Latch;
                if (TrackingAOnly)
                    return OperatingModes.HorizontalTracking;
                return TrackingBOnly ? OperatingModes.VerticalTracking : OperatingModes.Tracking;
            }
        }
    }

    public partial class NanoTrakStatus : NanoTrakStatusBase
    {
        protected override uint StatusBits => _status;

        protected override TIAReading TIAReading => _reading;

        protected override HVPosition Position => _circlePosition;

        protected override double Diameter => _circleDiameter;

        protected override bool IsValid => _valid;
    }

    /// <summary>
    /// The TIA range modes; the values are those of TIARangeParameters.TIARangeModes.
    /// </summary>
    public enum TIARangeModes
    {
        [StringValue("Auto")] Auto = 1,
        [StringValue("Auto")] autoRange = Auto,
        [StringValue("Manual")] Manual = 2,
        [StringValue("Manual")] fixedRange = Manual,
    }

    /// <summary>
    /// Which ranges auto ranging moves through; the values are those of TIARangeParameters.OddOrEven.
    /// </summary>
    public enum TIAOddOrEven
    {
        [StringValue("Odd and even")] OddAndEven = 1,
        [StringValue("Odd")] Odd = 2,
        [StringValue("Even")] Even = 3,
    }

    /// <summary>
    /// A NanoTrak as the generic NanoTrak UI drives it, whatever its status type.
    /// </summary>
    public interface IGenericNanoTrakBase<T> : IGenericDeviceCLI where T : NanoTrakStatusBase
    {
        T Status { get; }

        event EventHandler<NanoTrakStatusEventArgs<T>> StatusUpdate;

        void SetMode(NanoTrakStatusBase.OperatingModes mode);

        void SetTIARangeMode(TIARangeModes mode, TIAOddOrEven oddOrEven);

        void SetTIARangeMode(TIARangeModes mode);

        void HomeCircle();

        HVPosition GetCirclePosition();

        void SetCircleHomePosition(HVPosition pos);

        CircleParameters GetCircleParams();

        void SetCircleParams(CircleParameters @params);

        void UpdateActors(DeviceSettings deviceSettings);

        NanoTrakConfiguration GetNanoTrakConfiguration(string deviceID, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode);
    }

    public partial class ThorlabsGenericNanoTrakCLI : IGenericNanoTrakBase<NanoTrakStatus>
    {
        private EventHandler<NanoTrakStatusEventArgs<NanoTrakStatus>> _statusUpdate;

        event EventHandler<NanoTrakStatusEventArgs<NanoTrakStatus>> IGenericNanoTrakBase<NanoTrakStatus>.StatusUpdate
        {
            add { _statusUpdate += value; }
            remove { _statusUpdate -= value; }
        }

        /// <summary>Passes a status reply to the listeners of the status type the device reports.</summary>
        protected virtual void OnStatusUpdate()
        {
            _statusUpdate?.Invoke(this, new NanoTrakStatusEventArgs<NanoTrakStatus>(Status));
        }

        public virtual void SetMode(NanoTrakStatusBase.OperatingModes mode)
        {
            SetMode((NanoTrakStatus.OperatingModes)mode);
        }

        public virtual void SetTIARangeMode(TIARangeModes mode, TIAOddOrEven oddOrEven)
        {
            SetTIARangeMode((TIARangeParameters.TIARangeModes)mode, (TIARangeParameters.OddOrEven)oddOrEven);
        }

        public virtual void SetTIARangeMode(TIARangeModes mode)
        {
            SetTIARangeMode((TIARangeParameters.TIARangeModes)mode, null);
        }

        public virtual void UpdateActors(DeviceSettings deviceSettings)
        {
            UpdateActors(deviceSettings, null);
        }

        /// <summary>
        /// The configuration of the device, brought up to date from the device or the file as the
        /// option says.
        /// </summary>
        public virtual NanoTrakConfiguration GetNanoTrakConfiguration(string deviceID, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            NanoTrakConfiguration configuration = GetNanoTrakConfiguration(deviceID);
            configuration.UpdateCurrentConfiguration((DeviceSettingsSectionBase.SettingsUseOptionType)startupSettingsMode);
            return configuration;
        }
    }
}

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    /// <summary>
    /// A status reply of a NanoTrak, in the status type of the device.
    /// </summary>
    public class NanoTrakStatusEventArgs<T> : EventArgs where T : NanoTrakStatusBase
    {
        public NanoTrakStatusEventArgs(T status)
        {
            Status = status;
        }

        public T Status { get; }
    }
}
