using System.Collections.Generic;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.Benchtop.DCServoCLI
{
    /// <summary>
    /// The benchtop DC servo controller, holding one DC servo channel per valid bay.
    /// </summary>
    public class BenchtopDCServo : ThorlabsGenericCoreDeviceCLI, IGenericRackDevice
    {
        public const int DevicePrefix43 = 43;

        public const int DevicePrefix79 = 79;

        public const int DevicePrefix101 = 101;

        public const int DevicePrefix105 = 105;

        private Dictionary<short, DCServoChannel> _channels = new Dictionary<short, DCServoChannel>();

        protected BenchtopDCServo(string serialNo)
        {
            SerialNo = serialNo;
        }

        public virtual IGenericDeviceCLI this[short index]
        {
            get { return GetChannel(index); }
        }

        public virtual short ChannelCount => 3;

        public override bool IsDeviceBusy
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                foreach (DCServoChannel channel in _channels.Values)
                {
                    if (channel.IsDeviceBusy)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public override bool UsesActuators
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return true; }
        }

        public DCServoChannel GetChannel(short channel)
        {
            DCServoChannel result;
            return _channels.TryGetValue(channel, out result) ? result : null;
        }

        public static List<int> SupportedDevices()
        {
            return new List<int> { DevicePrefix43, DevicePrefix79, DevicePrefix101, DevicePrefix105 };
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

        public static IGenericCoreDeviceCLI CreateDevice(int devicePrefix, string serialNo)
        {
            return CreateBenchtopDCServo(serialNo);
        }

        public static BenchtopDCServo CreateBenchtopDCServo(string serialNo)
        {
            return new BenchtopDCServo(serialNo);
        }

        /// <summary>
        /// Connects the controller and the channel of each valid bay.
        /// </summary>
        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            for (short channel = 1; channel <= ChannelCount; channel++)
            {
                if (IsBayValid(channel) && !_channels.ContainsKey(channel))
                {
                    DCServoChannel servoChannel = new DCServoChannel(channel);
                    servoChannel.Connect(serialNo);
                    _channels.Add(channel, servoChannel);
                }
            }
        }

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus => ThorlabsConnectionManager.CommsStatusType.OK;

        public override ThorlabsConnectionManager.DeviceTypes DeviceType => ThorlabsConnectionManager.DeviceTypes.MultiDevice;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (DCServoChannel channel in _channels.Values)
                {
                    channel.Dispose();
                }
                _channels.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
