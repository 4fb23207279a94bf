using System.Collections.Generic;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;

namespace Thorlabs.MotionControl.Benchtop.PrecisionPiezoCLI
{
    /// <summary>
    /// A benchtop precision piezo controller: one channel (type 44) or two (type 95).
    /// </summary>
    public class BenchtopPrecisionPiezoCLI : ThorlabsGenericCoreDeviceCLI, IGenericRackDevice
    {
        public const int DevicePrefix44 = 44;
        public const int DevicePrefix95 = 95;

        private readonly Dictionary<short, PrecisionPiezoChannel> _channels = new Dictionary<short, PrecisionPiezoChannel>();

        protected BenchtopPrecisionPiezoCLI(string serialNo)
        {
            SerialNo = serialNo;
        }

        public virtual IGenericDeviceCLI this[short index]
        {
            get { return GetChannel(index); }
        }

        public virtual short ChannelCount => 2;

        public PrecisionPiezoChannel GetChannel(short channel)
        {
            PrecisionPiezoChannel piezoChannel;
            return _channels.TryGetValue(channel, out piezoChannel) ? piezoChannel : null;
        }

        /// <summary>
        /// Connects the controller and the channel in each bay it has.
        /// </summary>
        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            for (short channel = 1; channel <= ChannelCount; channel++)
            {
                if (IsBayValid(channel) && !_channels.ContainsKey(channel))
                {
                    PrecisionPiezoChannel piezoChannel = new PrecisionPiezoChannel(channel);
                    piezoChannel.Connect(serialNo);
                    _channels.Add(channel, piezoChannel);
                }
            }
        }

        public override bool IsDeviceBusy
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                foreach (PrecisionPiezoChannel channel in _channels.Values)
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
                foreach (PrecisionPiezoChannel channel in _channels.Values)
                {
                    channel.Dispose();
                }
                _channels.Clear();
            }
            base.Dispose(disposing);
        }
    }

    public class BenchtopPrecisionPiezo : BenchtopPrecisionPiezoCLI
    {
        protected BenchtopPrecisionPiezo(string serialNo) : base(serialNo)
        {
        }

        public static BenchtopPrecisionPiezo CreateBenchtopPiezo(string serialNo)
        {
            return new BenchtopPrecisionPiezo(serialNo);
        }

        public static IGenericCoreDeviceCLI CreateDevice(int devicePrefix, string serialNo)
        {
            return CreateBenchtopPiezo(serialNo);
        }

        public static List<int> SupportedDevices()
        {
            return new List<int> { DevicePrefix44, DevicePrefix95 };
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
    /// A channel of a precision piezo controller: up to 150 V, with a 20 micron position sensor.
    /// </summary>
    public class PrecisionPiezoChannel : ThorlabsGenericPiezoCLI
    {
        private readonly short _channel;

        public PrecisionPiezoChannel(short channel)
        {
            _channel = channel;
        }

        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            OpenPiezo(_channel, 1500, 200);
        }
    }
}
