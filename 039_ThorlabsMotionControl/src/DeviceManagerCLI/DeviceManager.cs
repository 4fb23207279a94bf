/*
 * Identifies devices and their channels by serial number. DeviceReference names one channel of one
 * device. DeviceChannels gathers the channels known for a serial number and hands out
 * DeviceReference instances through its indexer. Equality in both types uses the serial number and
 * the channel or channels, and ignores the device type. DeviceReference also orders instances by
 * serial number and then by channel, so lists of references can be sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;

// Note: the <summary> blocks shown below are parsed for inclusion in the help documentaion

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    public class DeviceChannels
    {
        private string _serialNo;
        private List<Int16> _channels;
        private bool _multiChannel;
        private UInt16 _deviceType;

        /// <summary>
        /// The passed list is copied, so later changes to the caller's list do not reach this
        /// object. A null list makes AddRange throw.
        /// </summary>
        public DeviceChannels(ushort deviceType, string serialNo, List<Int16> channels)
        {
            _serialNo = serialNo;
            _channels = new List<short>();
            _channels.AddRange(channels);
            _multiChannel = true;
            _deviceType = deviceType;
        }

        public DeviceChannels(ushort deviceType, string serialNo, Int16 channel)
        {
            _serialNo = serialNo;
            _channels = new List<short>();
            _channels.Add(channel);
            _multiChannel = true;
            _deviceType = deviceType;
        }

        /// <summary>
        /// In the single-channel form the list holds channel 1 only as a placeholder, and the
        /// indexer ignores it.
        /// </summary>
        public DeviceChannels(ushort deviceType, string serialNo)
        {
            _serialNo = serialNo;
            _channels = new List<short>();
            _channels.Add(1);
            _multiChannel = false;
            _deviceType = deviceType;
        }

        public UInt16 DeviceType
        {
            get { return _deviceType; }
        }

        public bool MultiChannel
        {
            get { return _multiChannel; }
        }

        public string SerialNo
        {
            get { return _serialNo; }
        }

        /// <summary>
        /// This is the live internal list, so callers who change it also change this object's
        /// equality and ContainsChannel results.
        /// </summary>
        public List<Int16> Channels
        {
            get { return _channels; }
        }

        /// <summary>
        /// Duplicates are not removed. For example, adding [2,3] to [1,2] gives [1,2,2,3], which ==
        /// then treats as unequal to [1,2,3].
        /// </summary>
        public void AddChannels(List<Int16> channels)
        {
            _channels.AddRange(channels);
        }


        public Boolean ContainsChannel(Int16 channel)
        {
            return _channels.Contains(channel);
        }

        /// <summary>
        /// Channel lists are compared by contents, in order. A null operand is equal only to null.
        /// </summary>
        public static bool operator ==(DeviceChannels obj1, DeviceChannels obj2)
        {
            // The ReferenceEquals check returns true when both operands are null. The casts to
            // object in the next test keep that null check from calling this operator again.
            if (object.ReferenceEquals(obj1, obj2))
                return true;
            if (((object)obj1 == null) || ((object)obj2 == null))
                return false;
            // The device type and the multi-channel flag are not compared. Two lists with the same
            // channels in a different order are unequal.
            return (obj1._serialNo == obj2._serialNo && obj1._channels.SequenceEqual(obj2._channels));
        }

        public static bool operator !=(DeviceChannels obj1, DeviceChannels obj2)
        {
            return !(obj1 == obj2);
        }

        /// <summary>
        /// For a multi-channel group this returns null when the channel is not listed. For a
        /// single-channel group every index returns the same reference, with channel 1 and no
        /// suffix.
        /// </summary>
        public DeviceReference this[short index]
        {
            get
            {
                if (_multiChannel)
                {
                    if (_channels.Contains(index))
                        return new DeviceReference(_deviceType, _serialNo, index);
                    else
                        return null;
                }
                else
                    return new DeviceReference(_deviceType, _serialNo);
            }
        }
    }

    /// <summary>
    /// The Comparer base class lets an instance also act as a sorting comparer for lists of
    /// references.
    /// </summary>
    public class DeviceReference : Comparer<DeviceReference>, IEquatable<DeviceReference>, IComparable
    {
        private Int16 _channel;
        private bool _multiChannel;
        private string _serialNo;
        private UInt16 _deviceType;

        /// <summary>
        /// The multi-channel flag is forced to true, so a single-channel source gains a "-channel"
        /// suffix in Fullname.
        /// </summary>
        public DeviceReference(DeviceReference source, Int16 channel)
        {
            _serialNo = source._serialNo;
            _deviceType = source._deviceType;
            _channel = channel;
            _multiChannel = true;
        }

        public DeviceReference(DeviceReference source)
        {
            _serialNo = source._serialNo;
            _channel = source._channel;
            _multiChannel = source._multiChannel;
            _deviceType = source._deviceType;
        }

        public DeviceReference(ushort deviceType, string serialNo, Int16 channel)
        {
            _serialNo = serialNo;
            _channel = channel;
            _multiChannel = true;
            _deviceType = deviceType;
        }

        /// <summary>
        /// The channel defaults to 1, so this reference equals a multi-channel reference to channel
        /// 1 with the same serial number.
        /// </summary>
        public DeviceReference(ushort deviceType, string serialNo)
        {
            _serialNo = serialNo;
            _channel = 1;
            _multiChannel = false;
            _deviceType = deviceType;
        }

        public bool MultiChannel
        {
            get { return _multiChannel; }
        }

        public string SerialNo
        {
            get { return _serialNo; }
        }

        public UInt16 DeviceType
        {
            get { return _deviceType; }
        }

        public Int16 Channel
        {
            get { return _channel; }
        }

        /// <summary>
        /// For example, serial "ABC" with channel 2 gives "ABC-2" when multi-channel and "ABC"
        /// otherwise.
        /// </summary>
        public string Fullname
        {
            get
            {
                string str;
                if (_multiChannel)
                {
                    Int16 channel = _channel;
                    str = _serialNo + "-" + channel.ToString();
                }
                else
                {
                    str = _serialNo;
                }

                return str;
            }
        }

        public override string ToString()
        {
            return Fullname;
        }

        /// <summary>
        /// The null test uses the overloaded == operator, which checks for null without recursion.
        /// The device type and the multi-channel flag do not affect equality.
        /// </summary>
        public virtual bool Equals(DeviceReference other)
        {
            if (other == null)
                return false;

            return (_serialNo == other._serialNo && (_channel == other._channel));
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            DeviceReference objAsDevice = obj as DeviceReference;
            if (objAsDevice == null)
                return false;
            else
                return (this._serialNo == objAsDevice._serialNo && (this._channel == objAsDevice._channel));
        }

        public static bool operator ==(DeviceReference obj1, DeviceReference obj2)
        {
            if (object.ReferenceEquals(obj1, obj2))
            {
                return true;
            }

            if (((object)obj1 != null) && ((object)obj2 != null))
            {
                return (obj1._serialNo == obj2._serialNo && (obj1._channel == obj2._channel));

            }

            return false;
        }

        public static bool operator !=(DeviceReference obj1, DeviceReference obj2)
        {
            return !(obj1 == obj2);
        }

        /// <summary>
        /// String CompareTo is culture-sensitive. A null argument or a null serial number throws
        /// NullReferenceException.
        /// </summary>
        public override int Compare(DeviceReference obj1, DeviceReference obj2)
        {
            // First compare by serial no
            int comp = obj1.SerialNo.CompareTo(obj2.SerialNo);
            if (comp != 0) { return comp; }
            else
            {
                // Else compare by channel
                return obj1.Channel.CompareTo(obj2.Channel);
            }
        }

        /// <summary>
        /// A null argument, or one that is not a DeviceReference, returns -1 and sorts this
        /// instance first.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (object.ReferenceEquals((obj as DeviceReference), null))
                return -1;
            return this.Compare(this, (obj as DeviceReference));
        }

        /// <summary>
        /// The hash uses the serial number and the channel, the same fields Equals uses, so equal
        /// references hash alike. A null serial number throws.
        /// </summary>
        public override int GetHashCode()
        {
            return this.SerialNo.GetHashCode() ^ this.Channel;
        }
    }
}
