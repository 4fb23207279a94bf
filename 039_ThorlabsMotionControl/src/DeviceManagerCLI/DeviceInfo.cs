/*
 * Turns the native hardware record a device reports into managed version and information objects.
 * Version packs major, minor and revision into one uint and orders versions by that value.
 * DeviceInfo copies the record's common fields and builds a text description, which the rack and
 * channel variants extend with their channel count or number. The serial number is the only field
 * that can change after construction, through FixSerialNumber.
 */
using System.Text;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    /// A firmware or software version packed as major, minor and revision bytes (0x00MMmmrr), so
    /// versions compare by their packed value.
    /// </summary>
    public class Version
    {
        /// <summary>
        /// Accessors read only the low 24 bits, but comparisons use the whole value. For 0x01020304
        /// the parts are 2.3.4, yet it compares above 0x00020304.
        /// </summary>
        private readonly uint _version;

        public Version(uint version)
        {
            _version = version;
        }

        /// <summary>
        /// Each part is masked to one byte: Version(1, 2, 300) keeps 300 &amp; 0xFF = 44, packs to
        /// 0x0001022C and prints "1.2.44".
        /// </summary>
        public Version(int major, int minor, int revision)
            : this((uint)(((major & 0xFF) << 16) | ((minor & 0xFF) << 8) | (revision & 0xFF)))
        {
        }

        /// <summary>
        /// For 0x00030A05, Major is 3, Minor is 0x0A = 10 and Revision is 5, so ToString gives
        /// "3.10.5".
        /// </summary>
        public int Major => (int)(_version >> 16) & 0xFF;

        public int Minor => (int)(_version >> 8) & 0xFF;

        public int Revision => (int)_version & 0xFF;

        public override string ToString() => string.Format("{0}.{1}.{2}", Major, Minor, Revision);

        /// <summary>
        /// Because packed values are compared, 1.255.0 &lt; 2.0.0 since 0x01FF00 &lt; 0x020000. No
        /// == is defined, so == between two Version objects compares references.
        /// </summary>
        public static bool operator <(Version a, Version b) => a._version < b._version;

        public static bool operator >(Version a, Version b) => a._version > b._version;

        public static bool operator <=(Version a, Version b) => a._version <= b._version;

        public static bool operator >=(Version a, Version b) => a._version >= b._version;
    }

    /// <summary>The hardware information a device reports about itself.</summary>
    public abstract class DeviceInfo
    {
        /// <summary>
        /// The record's Notes become Description, and the firmware field is wrapped in Version
        /// while HardwareVersion stays a raw ushort.
        /// </summary>
        protected DeviceInfo(NativeHardwareInfo info)
        {
            SerialNumber = info.SerialNumber;
            Name = info.Name;
            Description = info.Notes;
            FirmwareVersion = new Version(info.FirmwareVersion);
            HardwareVersion = info.HardwareVersion;
            ModState = info.ModState;
            DeviceDependantData = info.DeviceDependantData;
        }

        /// <summary>The serial number held in the device's own memory.</summary>
        public uint SerialNumber { get; private set; }

        /// <summary>
        /// Decimal text of the current serial number, so it changes after FixSerialNumber fills in
        /// a zero serial.
        /// </summary>
        public string SerialNumberText => SerialNumber.ToString();

        public string Name { get; }

        public string Description { get; }

        public Version FirmwareVersion { get; }

        public ushort HardwareVersion { get; }

        public ushort ModState { get; }

        public byte[] DeviceDependantData { get; }

        /// <summary>Takes the given serial number when the device holds none (0); says whether it did.</summary>
        public bool FixSerialNumber(uint serialNumber)
        {
            // Only a zero serial is replaced. A nonzero one stays and false is returned, so among
            // repeated calls only the first takes effect.
            if (SerialNumber != 0)
            {
                return false;
            }
            SerialNumber = serialNumber;
            return true;
        }

        /// <summary>
        /// Every line ends with AppendLine's newline, so overrides can append further lines after
        /// it. Firmware prints as major.minor.revision, while hardware prints as a plain number.
        /// </summary>
        public virtual string BuildDeviceDescription()
        {
            var text = new StringBuilder();
            text.AppendLine("Device: " + Name);
            text.AppendLine("Serial No: " + SerialNumberText);
            text.AppendLine("Firmware Version: " + FirmwareVersion);
            text.AppendLine("Hardware Version: " + HardwareVersion);
            text.AppendLine("Notes: " + Description);
            return text.ToString();
        }
    }

    public class SingleDeviceInfo : DeviceInfo
    {
        public SingleDeviceInfo(NativeHardwareInfo info)
            : base(info)
        {
            // Read from the same packed form as the firmware version.
            SoftwareVersion = new Version(info.SoftwareVersion);
        }

        public Version SoftwareVersion { get; }
    }

    public class RackDeviceInfo : DeviceInfo
    {
        public RackDeviceInfo(NativeHardwareInfo info)
            : base(info)
        {
            SoftwareVersion = new Version(info.SoftwareVersion);
            NumChannels = info.NumChannels;
        }

        public Version SoftwareVersion { get; }

        public ushort NumChannels { get; }

        public override string BuildDeviceDescription()
        {
            // Adds a "Channels: n" line, ending it with a newline like the base lines.
            return base.BuildDeviceDescription() + "Channels: " + NumChannels + System.Environment.NewLine;
        }
    }

    public class ChannelDeviceInfo : DeviceInfo
    {
        public ChannelDeviceInfo(NativeHardwareInfo info, short channelNo)
            : base(info)
        {
            // The channel number comes from the caller, not from the hardware record.
            ChannelNo = channelNo;
        }

        public short ChannelNo { get; }

        public override string BuildDeviceDescription()
        {
            return base.BuildDeviceDescription() + "Channel: " + ChannelNo + System.Environment.NewLine;
        }
    }
}
