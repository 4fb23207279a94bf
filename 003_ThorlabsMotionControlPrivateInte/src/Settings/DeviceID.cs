using System;
using System.Linq;

namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    /// <summary>
    /// Holds a device key e.g. serial number + channel/bay if present (as a single string).
    /// Convnient wrapper that provides a single class for devices 
    /// to identify themselves with their device type, channel, serial number and device ID. 
    /// </summary>
    public class DeviceID 
    {
        /// <summary>
        /// Unchannelled form: the ID is the bare serial number, with channel and bay both 1.
        /// </summary>
        public DeviceID(string serialNo, bool acceptChannel = false)
        {
            _serialNo = serialNo;
            _deviceType = MakeDeviceType(_serialNo);
            _deviceID = _serialNo;
            _usesChannels = false;
            _acceptChannel = acceptChannel;
            _channel = 1;
            _bay = 1;
        }
        public DeviceID(string serialNo, int channel, int bay)
        {
            _serialNo = serialNo;
            _deviceType = MakeDeviceType(_serialNo);
            _channel = channel;
            _bay = bay;
            // Channel 1 and bay 1 give serial-1; otherwise a non-1 channel takes precedence and
            // the bay number is used only when the channel is 1, e.g. channel 2 bay 3 gives
            // serial-2.
            if (_bay == 1 && _channel == 1)
            {
                _deviceID = _serialNo + "-1";
            }
            else
            {
                if (_channel == 1)
                {
                    _deviceID = _serialNo + "-" + bay.ToString();
                }
                else
                {
                    _deviceID = _serialNo + "-" + channel.ToString();
                }
            }
            _usesChannels = true;
            _acceptChannel = false;
        }
        public DeviceID(DeviceID deviceID)
        {
            _serialNo = deviceID._serialNo;
            _deviceType = deviceID._deviceType;
            _deviceID = deviceID._deviceID;
            _channel = deviceID._channel;
            _bay = deviceID._bay;
            _usesChannels = deviceID._usesChannels;
            _acceptChannel = deviceID._acceptChannel;
        }
        /// <summary>
        /// Get serial number from deviceID, e.g "123455678"
        /// </summary>
        /// <returns></returns>
        public string SerialNo()
        {
            return _serialNo;
        }
        /// <summary>
        /// Get string device ID (e.g. not channelised : "123455678", channelised "123455678-1")
        /// </summary>
        /// <returns></returns>
        public string GetDeviceID()
        {
            return _deviceID;
        }
        /// <summary>
        /// Get the device type id 
        /// </summary>
        /// <returns></returns>
        public short DeviceType()
        {
            return _deviceType;
        }
        /// <summary>
        /// Get the single axis stage specific ID
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public string GetDeviceID(short channel)
        {
            // Only IDs built unchannelled with acceptChannel set append the channel; all others
            // return the stored ID unchanged.
            if(_usesChannels || !_acceptChannel)
            {
                return _deviceID;
            }
            return _serialNo + "-" + channel.ToString();
        }
        /// <summary>
        /// Does this device ID use a Channel (stage) number
        /// </summary>
        /// <returns></returns>
        public bool UsesChannels()
        {
            return _usesChannels;
        }

        /// <summary>
        /// Is this the first device in the channel bay
        /// </summary>
        /// <returns></returns>
        public bool IsFirst()
        {
            return _channel == 1 && _bay == 1;
        }

        /// <summary>
        /// Return the channel number
        /// </summary>
        /// <returns></returns>
        public int Channel()
        {
            return _channel;
        }
        /// <summary>
        /// Return the bay number
        /// </summary>
        /// <returns></returns>
        public int Bay()
        {
            return _bay;
        }

        private short MakeDeviceType(string serialNumber)
        {
            // Null or single-character serials give type 0; longer ones must be numeric or
            // int.Parse throws from the constructor.
            if (serialNumber == null || serialNumber.Length < 2)
            {
                return 0;
            }

            // Type is the part above the millions, e.g. 83123456 gives 83.
            return (short)(int.Parse(serialNumber) / 1000000);
        }

        /// <summary>
        /// Device serial number
        /// </summary>
        private readonly string _serialNo = null;

        /// <summary>
        /// Device Type - two-digit Thorlabs Device Type (Apt Type id)
        /// </summary>
        private short _deviceType = 0;

        /// <summary>
        /// Stage specific ID string - serial number + channel; else serial number
        /// </summary>
        private readonly string _deviceID;

        /// <summary>
        /// This device id uses channels
        /// </summary>
        private readonly bool _usesChannels;

        /// <summary>
        /// This device API accepts channels
        /// </summary>
        private readonly bool _acceptChannel;

        /// <summary>
        /// Channel for Modular Devices
        /// </summary>
        private readonly int _channel;
        /// <summary>
        /// Bay for Modular Devices..
        /// </summary>
        private readonly int _bay;

    }
}
