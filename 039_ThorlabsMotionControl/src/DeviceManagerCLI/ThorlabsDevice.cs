/*
 * Event argument and data types for device settings and comms notifications, plus
 * GenericDeviceHolder, which turns one core device into a map from channel number to per-channel
 * device. A single-channel device sits under channel 1, and a rack adds one entry per channel from
 * 1 to ChannelCount. The indexer builds a new GenericDevice view that looks up its channel in that
 * map and forms a DeviceReference, with or without the channel.
 */
using System;
using System.Collections.Generic;

using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    #region Model and initialisation
    public class SettingsUpdateEventArgs : EventArgs
    {
        private readonly DeviceSettingsSectionIDs _settingsID;
        private readonly short _channel;

        public SettingsUpdateEventArgs(DeviceSettingsSectionIDs settingsID, short channel)
        {
            _settingsID = settingsID;
            _channel = channel;
        }

        public DeviceSettingsSectionIDs SettingsID => _settingsID;

        public short Channel => _channel;
    }

	/// <summary>
	/// This encapsulates a single device comms event into a C# object.
	/// </summary>
	public class CommsListenerEventArgs : EventArgs
	{
		private readonly string _commsString;
		private readonly short _mode;

		public CommsListenerEventArgs(short mode, string commsString)
		{
			_commsString = commsString;
			_mode = mode;
		}

		/// <summary>
		/// Despite its name, this returns the comms string passed to the constructor.
		/// </summary>
		public string SettingsID => _commsString;

        public short Mode => _mode;
    }

    public class DevParameters
    {
        /// <summary>
        /// The attribute declares a fixed length of 10, matching the array both constructors
        /// allocate.
        /// </summary>
        [Thorlabs.MotionControl.TestClient.TestClientFixedArray(10)]
        public int[] DevParams => _data;

        private readonly int[] _data;

        /// <summary>
        /// Copies all ten values, so later changes to one instance do not reach the other; the
        /// source must not be null.
        /// </summary>
        public DevParameters(DevParameters devParams)
        {
            _data = new int[10];
            for (int i = 0; i < 10; i += 1)
            {
                _data[i] = devParams._data[i];
            }
        }

        public DevParameters()
        {
            _data = new int[10];
            for (var i = 0; i < 10; ++i)
                _data[i] = 0;
        }
    }
    
	#endregion // model and initialisation

    /// <summary>
    /// Helper class which will hold a whole device, but decay it down into the right C# object based on the settings. Helps when we need to generically
    /// get and set device settings.
    /// </summary>
    public class GenericDeviceHolder
    {
        private readonly bool _multiChannel;
        private readonly IGenericCoreDeviceCLI _genericCoreDevice;
        private readonly Dictionary<short, IGenericDeviceCLI> _genericDevices = new Dictionary<short, IGenericDeviceCLI>();

        public GenericDeviceHolder(IGenericCoreDeviceCLI coreDevice)
        {
            _genericCoreDevice = coreDevice;

            // process the children
            if (_genericCoreDevice is IGenericDeviceCLI)
            {
                _multiChannel = false;
                _genericDevices.Add(1, (IGenericDeviceCLI)_genericCoreDevice);
            }
            else
            {
                _multiChannel = true;
                // A multi-channel core that is not a rack adds no channels, leaving the map empty
                // while _multiChannel stays true; a one-channel rack is treated as single-channel.
                if (_genericCoreDevice is IGenericRackDevice tgd)
                {
                    _multiChannel = tgd.ChannelCount > 1;
                    // Channels are 1-based: with ChannelCount 3 the keys are 1, 2 and 3, each
                    // filled from the rack indexer.
                    for (int i = 1; i <= tgd.ChannelCount; i += 1)
                    {
                        short channel = (short)i;
                        _genericDevices.Add(channel, tgd[channel]);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the core device.
        /// </summary>
        public IGenericCoreDeviceCLI CoreDevice => _genericCoreDevice;

        /// <summary>
        /// Gets the <see cref="GenericDevice"/> with the specified channel.
        /// </summary>
        /// <value>
        /// The <see cref="GenericDevice"/>.
        /// </value>
        /// <param name="index">The index.</param>
        public GenericDevice this[short index]
        {
            get
            {
                // A fresh view is built on every access; instances are not cached.
                return new GenericDevice(this, index, _multiChannel);
            }
        }

        /// <summary>
        /// Gets the channels.
        /// </summary>
        public ICollection<short> Channels => _genericDevices.Keys;

        /// <summary>
        /// Helper class to help perform generic operations on device housings or devices
        /// </summary>
        public class GenericDevice
        {
            private readonly short _channel;
            private readonly bool _multiChannel;
            private readonly IGenericCoreDeviceCLI _genericCoreDevice;
            private readonly IGenericDeviceCLI _genericDeviceCLI;

            public GenericDevice(GenericDeviceHolder genericDevice, short channel, bool multiChannel)
            {
                _channel = channel;
                _multiChannel = multiChannel;
                _genericCoreDevice = genericDevice.CoreDevice;
                // Unknown channels fall back to channel 1: asking for channel 5 on a two-channel
                // rack uses channel 1's device while Channel still reports 5. If key 1 is also
                // absent, the dictionary indexer throws KeyNotFoundException.
                _genericDeviceCLI = genericDevice._genericDevices.ContainsKey(channel) ? genericDevice._genericDevices[channel] 
                    : genericDevice._genericDevices[1];
            }

            public IGenericCoreDeviceCLI CoreDevice => _genericCoreDevice;

            public IGenericDeviceCLI Device => _genericDeviceCLI;

            public short Channel => _channel;

            public DeviceReference ID
            {
                get
                {
                    // On a multi-channel holder the reference includes the channel; otherwise it
                    // names only the device type and ID.
                    if (_multiChannel)
                    {
                        return new DeviceReference((ushort)_genericCoreDevice.DeviceTypeNo, _genericCoreDevice.DeviceID, _channel);
                    }
                    return new DeviceReference((ushort)_genericCoreDevice.DeviceTypeNo, _genericCoreDevice.DeviceID);
                }

            }

            /// <summary>
            /// Short-circuits on null and on a disconnected device, so IsDeviceAvailable() is
            /// called only on a connected one.
            /// </summary>
            public bool IsDeviceAvailable => (_genericDeviceCLI != null && _genericDeviceCLI.IsConnected && _genericDeviceCLI.IsDeviceAvailable());

            public bool UsesActuators => (_genericCoreDevice != null && _genericCoreDevice.UsesActuators);

            public bool IsActuator => (_genericCoreDevice != null && _genericCoreDevice.IsActuator);
        }
    }


    
}
