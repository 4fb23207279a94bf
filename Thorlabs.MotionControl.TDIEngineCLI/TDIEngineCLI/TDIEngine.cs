/*
 * Models a TDI engine controller that holds one motor channel per valid bay and registers itself
 * with the device factory under one device prefix. RegisterDevice hands CreateDevice to the
 * factory, which builds a TDIEngine from a serial number. Connect then connects the controller and
 * creates and connects a TDIEngineChannel for each valid bay from 1 to ChannelCount. The busy
 * state is derived from the channels, and Dispose releases them before the base class.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.TDIEngineCLI
{
    /// <summary>
    /// The TDI engine controller, holding one brushless motor channel per valid bay.
    /// </summary>
    public class TDIEngine : ThorlabsGenericCoreDeviceCLI, IGenericRackDevice
    {
        /// <summary>
        /// The one device type number this class supports; SupportedDevices, RegisterDevice and
        /// UnregisterDevice all work from it.
        /// </summary>
        public const int DevicePrefix = 77;

        /// <summary>
        /// Keyed by bay number from 1; filled only by Connect and emptied only by Dispose.
        /// </summary>
        private Dictionary<short, TDIEngineChannel> _channels = new Dictionary<short, TDIEngineChannel>();

        protected TDIEngine(string serialNo)
        {
            SerialNo = serialNo;
        }

        public virtual IGenericDeviceCLI this[short index]
        {
            get { return GetChannel(index); }
        }

        /// <summary>
        /// Connect tries bays 1 and 2; a bay that IsBayValid rejects gets no entry, so GetChannel
        /// returns null for it.
        /// </summary>
        public virtual short ChannelCount => 2;

        public override bool IsDeviceBusy
        {
            // Marshals the bool as a single byte across the native boundary.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // True as soon as any connected channel is busy; with no channels, as before
                // Connect, the controller reports not busy.
                foreach (TDIEngineChannel channel in _channels.Values)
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

        public TDIEngineChannel GetChannel(short channel)
        {
            TDIEngineChannel result;
            // Returns null instead of throwing for a bay that was never connected or is out of
            // range, such as 0 or 3.
            return _channels.TryGetValue(channel, out result) ? result : null;
        }

        public static List<int> SupportedDevices()
        {
            return new List<int> { DevicePrefix };
        }

        public static List<int> RegisterDevice()
        {
            List<int> list = SupportedDevices();
            foreach (int devicePrefix in list)
            {
                // Every prefix from SupportedDevices is mapped to CreateDevice, and the same list
                // is returned so the caller sees what was registered.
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
            // The prefix is not used: every registered prefix builds the same TDIEngine type.
            return CreateTDIEngine(serialNo);
        }

        public static TDIEngine CreateTDIEngine(string serialNo)
        {
            return new TDIEngine(serialNo);
        }

        /// <summary>
        /// Connects the controller and the channel of each valid bay.
        /// </summary>
        public override void Connect(string serialNo)
        {
            // The controller connects first; each channel then connects with the same serial
            // number.
            ConnectDevice(serialNo);
            for (short channel = 1; channel <= ChannelCount; channel++)
            {
                // The ContainsKey test makes a second Connect skip bays that already have a
                // channel, where Dictionary.Add would otherwise throw on the duplicate key.
                if (IsBayValid(channel) && !_channels.ContainsKey(channel))
                {
                    TDIEngineChannel motorChannel = new TDIEngineChannel(channel);
                    motorChannel.Connect(serialNo);
                    _channels.Add(channel, motorChannel);
                }
            }
        }

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus => ThorlabsConnectionManager.CommsStatusType.OK;

        public override ThorlabsConnectionManager.DeviceTypes DeviceType => ThorlabsConnectionManager.DeviceTypes.MultiDevice;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Channels are disposed only on explicit disposal, before base.Dispose runs, and
                // the dictionary is cleared so a later Connect builds new channels.
                foreach (TDIEngineChannel channel in _channels.Values)
                {
                    channel.Dispose();
                }
                _channels.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
