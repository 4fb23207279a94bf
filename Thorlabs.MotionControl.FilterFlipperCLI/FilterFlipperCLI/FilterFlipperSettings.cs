/*
 * Exposes a filter flipper's stored settings as typed properties over an internal settings record.
 * FilterFlipperSettings wraps one record and forwards each get and set to it, converting between
 * the public uint and enum types and the record's ushort and short fields.
 * ThorlabsFilterFlipperSettings is obtained from a device configuration or from the shared
 * settings manager. Its FilterFlipper property builds a fresh wrapper over the collection's record
 * on each read. The factory forwards both lookups to those static methods, and
 * FilterFlipperConfiguration calls the collection's factory registration for the device prefix
 * whenever it is constructed.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using MiscDevice = Thorlabs.MotionControl.PrivateInternal.MiscDevice;

namespace Thorlabs.MotionControl.FilterFlipperCLI
{
    /// <summary>
    /// The transit time (ms) and the two digital I/O pins of a filter flipper.
    /// </summary>
    public class FilterFlipperSettings : DeviceSettingsSectionBase
    {
        /// <summary>Only TogglePositions and JogOneStepFwd make a pin an input.</summary>
        public enum FFOperatingModes : short
        {
            /// <summary>
            /// Values start at 1 and are cast to and from the record's short field without checks,
            /// so a stored value outside 1 to 3 reads back as an unnamed enum value rather than
            /// failing.
            /// </summary>
            MinToMax = 1,
            TogglePositions = 2,
            JogOneStepFwd = 3
        }

        /// <summary>
        /// The signal modes round-trip through the record's short fields in the same unchecked way
        /// as the operating modes. Only the values 1 to 8 are named.
        /// </summary>
        public enum FFSignalModes : short
        {
            TTL_Lo_to_Hi = 1,
            TTL_Hi_to_Lo = 2,
            Momentary_Push_Button_Low = 3,
            Momentary_Push_Button_High = 4,
            Busy_Low_Position_1 = 5,
            Busy_Low_Position_2 = 6,
            Busy_High_Position_1 = 7,
            Busy_High_Position_2 = 8
        }

        /// <summary>
        /// The record that every property reads and writes. Setters change it directly, with no
        /// copy kept here.
        /// </summary>
        private readonly MiscDevice.FilterFlipperSettings _internal;

        /// <summary>
        /// A null record throws here, before the field is assigned, because the base call reads its
        /// UseType first.
        /// </summary>
        internal FilterFlipperSettings(MiscDevice.FilterFlipperSettings settings)
            : base(settings.UseType)
        {
            _internal = settings;
        }

        public uint TransitTime
        {
            get { return _internal.TransitTime; }
            // Narrows to ushort in the default unchecked context, so values above 65535 wrap:
            // 70000 is stored as 70000 - 65536 = 4464.
            set { _internal.TransitTime = (ushort)value; }
        }

        /// <summary>
        /// The IO1 and IO2 properties mirror each other, and each pin maps only to its own DigIO1
        /// or DigIO2 fields.
        /// </summary>
        public FFOperatingModes IO1OperatingMode
        {
            get { return (FFOperatingModes)_internal.DigIO1OperMode; }
            set { _internal.DigIO1OperMode = (short)value; }
        }

        public FFSignalModes IO1SignalMode
        {
            get { return (FFSignalModes)_internal.DigIO1SignalMode; }
            set { _internal.DigIO1SignalMode = (short)value; }
        }

        public uint IO1PulseWidth
        {
            get { return _internal.DigIO1PulseWidth; }
            // The pulse width narrows to ushort and wraps the same way as the transit time.
            set { _internal.DigIO1PulseWidth = (ushort)value; }
        }

        public FFOperatingModes IO2OperatingMode
        {
            get { return (FFOperatingModes)_internal.DigIO2OperMode; }
            set { _internal.DigIO2OperMode = (short)value; }
        }

        public FFSignalModes IO2SignalMode
        {
            get { return (FFSignalModes)_internal.DigIO2SignalMode; }
            set { _internal.DigIO2SignalMode = (short)value; }
        }

        public uint IO2PulseWidth
        {
            get { return _internal.DigIO2PulseWidth; }
            // The pulse width narrows to ushort and wraps the same way as IO1's.
            set { _internal.DigIO2PulseWidth = (ushort)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // The list comes from the wrapped record itself, not from the properties of this
            // wrapper.
            return _internal.PropertyList();
        }
    }

    /// <summary>
    /// Lets callers reach the flipper section through an interface instead of the concrete settings
    /// class.
    /// </summary>
    public interface IFilterFlipperDeviceSettings : IDeviceSettingsBase
    {
        FilterFlipperSettings FilterFlipper { get; }
    }

    /// <summary>
    /// The settings a filter flipper keeps, over the filter flipper settings collection.
    /// </summary>
    public class ThorlabsFilterFlipperSettings : DeviceSettings, IFilterFlipperDeviceSettings
    {
        /// <summary>
        /// Protected, so code outside the class hierarchy gets instances only through the
        /// GetSettings methods.
        /// </summary>
        protected ThorlabsFilterFlipperSettings()
        {
        }

        public static ThorlabsFilterFlipperSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            // Returns the settings the given configuration currently holds, typed as this class.
            return deviceConfiguration.GetCurrentDeviceSettings<ThorlabsFilterFlipperSettings>();
        }

        public static ThorlabsFilterFlipperSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            // Looks the settings up in the shared settings manager by device name, serial number
            // and device type ID.
            return DeviceSettingsManager.Instance.GetDeviceSettings<ThorlabsFilterFlipperSettings>(deviceName, serialNo, deviceTypeID);
        }

        public FilterFlipperSettings FilterFlipper
        {
            get
            {
                // When the base settings object is not a filter flipper collection, or the
                // collection returns no record, the result is null. Each read makes a new wrapper,
                // but wrappers over the same record see one another's writes.
                MiscDevice.FilterFlipperSettings settings = (_internal as MiscDevice.FilterFlipperSettingsCollection)?.FilterFlipper();
                return settings == null ? null : new FilterFlipperSettings(settings);
            }
        }
    }

    /// <summary>
    /// Routes the generic factory calls to ThorlabsFilterFlipperSettings, so generic settings code
    /// can produce flipper settings.
    /// </summary>
    public class ThorlabsFilterFlipperSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return ThorlabsFilterFlipperSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsFilterFlipperSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    public class FilterFlipperConfiguration : DeviceConfiguration
    {
        /// <summary>The settings name every filter flipper's settings are stored under.</summary>
        public const string DefaultName = "FilterFlipper";

        public FilterFlipperConfiguration(string serialNo)
            : base(serialNo)
        {
            // Runs after the base constructor has taken the serial number, on every construction
            // of a configuration.
            MiscDevice.FilterFlipperSettingsCollection.RegisterDeviceSettingsFactory(FilterFlipper.DevicePrefix);
        }
    }
}
