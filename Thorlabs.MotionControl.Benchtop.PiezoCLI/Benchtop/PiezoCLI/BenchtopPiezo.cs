/*
 * Provides the benchtop piezo controllers and their channels. BenchtopPiezo registers prefixes 41
 * and 71, and both map to the same class. Connect opens the controller and then creates, connects
 * and stores a PiezoChannel for each valid bay, up to a fixed count of three. The channel
 * dictionary is the shared state: the indexer, the busy check and Dispose all work over it.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;

namespace Thorlabs.MotionControl.Benchtop.PiezoCLI
{
    /// <summary>
    /// A benchtop piezo controller: a piezo channel in each of its bays.
    /// </summary>
    public class BenchtopPiezoCLI : ThorlabsGenericCoreDeviceCLI, IGenericRackDevice
    {
        public const int DevicePrefix71 = 71;

        /// <summary>
        /// Keys are channel numbers starting at 1; only bays that IsBayValid accepted are present.
        /// </summary>
        private readonly Dictionary<short, PiezoChannel> _channels = new Dictionary<short, PiezoChannel>();

        protected BenchtopPiezoCLI(string serialNo)
        {
            SerialNo = serialNo;
        }

        public virtual IGenericDeviceCLI this[short index]
        {
            // Returns null for a channel that was never connected, as GetChannel does.
            get { return GetChannel(index); }
        }

        /// <summary>
        /// Fixed at 3 for both prefixes; on a one-channel unit, IsBayValid filters out the bays it
        /// does not have.
        /// </summary>
        public virtual short ChannelCount => 3;

        public PiezoChannel GetChannel(short channel)
        {
            PiezoChannel piezoChannel;
            return _channels.TryGetValue(channel, out piezoChannel) ? piezoChannel : null;
        }

        /// <summary>
        /// Connects the controller and the channel in each bay it has.
        /// </summary>
        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            // As in the modular rack, the ContainsKey check lets Connect run again without a
            // duplicate-key exception, and a channel is stored only after its Connect returns.
            for (short channel = 1; channel <= ChannelCount; channel++)
            {
                if (IsBayValid(channel) && !_channels.ContainsKey(channel))
                {
                    PiezoChannel piezoChannel = new PiezoChannel(channel);
                    piezoChannel.Connect(serialNo);
                    _channels.Add(channel, piezoChannel);
                }
            }
        }

        /// <summary>
        /// True as soon as any stored channel is busy; with no channels connected it is false.
        /// </summary>
        public override bool IsDeviceBusy
        {
            // U1 marshals the result as a one-byte boolean.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                foreach (PiezoChannel channel in _channels.Values)
                {
                    if (channel.IsDeviceBusy)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus => ThorlabsConnectionManager.CommsStatusType.OK;

        public override ThorlabsConnectionManager.DeviceTypes DeviceType => ThorlabsConnectionManager.DeviceTypes.MultiDevice;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Channels are disposed and the dictionary cleared only on an explicit dispose,
                // before the base releases the controller itself.
                foreach (PiezoChannel channel in _channels.Values)
                {
                    channel.Dispose();
                }
                _channels.Clear();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// The benchtop piezo controllers: one channel (type 41) or three (type 71).
    /// </summary>
    public class BenchtopPiezo : BenchtopPiezoCLI
    {
        public const int DevicePrefix41 = 41;

        protected BenchtopPiezo(string serialNo) : base(serialNo)
        {
        }

        public static BenchtopPiezo CreateBenchtopPiezo(string serialNo)
        {
            return new BenchtopPiezo(serialNo);
        }

        public static IGenericCoreDeviceCLI CreateDevice(int devicePrefix, string serialNo)
        {
            // devicePrefix is ignored, so types 41 and 71 both produce a BenchtopPiezo and differ
            // only in which bays pass IsBayValid.
            return CreateBenchtopPiezo(serialNo);
        }

        public static List<int> SupportedDevices()
        {
            return new List<int> { DevicePrefix41, DevicePrefix71 };
        }

        public static List<int> RegisterDevice()
        {
            List<int> list = SupportedDevices();
            foreach (int devicePrefix in list)
            {
                DeviceFactory.RegisterDevice(devicePrefix, CreateDevice);
            }
            return list;
        }

        public static List<int> UnregisterDevice()
        {
            List<int> list = SupportedDevices();
            foreach (int devicePrefix in list)
            {
                DeviceFactory.UnregisterDevice(devicePrefix);
            }
            return list;
        }
    }

    /// <summary>
    /// A channel of a benchtop piezo controller: up to 75 V, with a 20 micron position sensor.
    /// </summary>
    public class PiezoChannel : ThorlabsGenericPiezoCLI
    {
        private readonly short _channel;

        /// <summary>
        /// The channel number is kept and later passed to OpenPiezo.
        /// </summary>
        public PiezoChannel(short channel)
        {
            _channel = channel;
        }

        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            // The piezo is opened only after the device connects, with the numbers 750 and 200.
            OpenPiezo(_channel, 750, 200);
        }

        public override IPiezoStatus Status
        {
            // Each read builds a new status object from five separate reads of the current values.
            get { return new BenchtopPiezoStatus(GetStatusBits(), GetOutputVoltage(), GetPosition(), GetPercentageTravel(), GetMaxOutputVoltage()); }
        }

        public override PiezoConfiguration GetPiezoConfiguration(string serialNo)
        {
            // Passes DeviceTypeNo as the type ID, so 41 and 71 controllers get their own
            // configuration type.
            return new BenchtopPiezoConfiguration(serialNo, (uint)DeviceTypeNo);
        }
    }
}
