/*
 * Holds byte arrays for sub-parameters, each keyed by a sub-parameter ID and a byte that defaults
 * to 0. Keys must be registered with CreateSubStore or AppendSubStore before StoreSubParameter
 * accepts data, and a registered key holds null until something is stored. Every overload that
 * takes only an ID maps to the pair with byte 0. One lock guards the table.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public class ParameterStoreType2
    {
        private readonly object _lockObject = new object();
        /// <summary>
        /// Values start as null when a key is registered, so a present key does not mean data has
        /// been stored.
        /// </summary>
        private readonly Dictionary<Pair<DeviceConstants.SubParameters, byte>, byte[]> _subMessageParameters =
            new Dictionary<Pair<DeviceConstants.SubParameters, byte>, byte[]>();

        public ParameterStoreType2(long deviceID)
        {
            DeviceID = deviceID;
        }

        public long DeviceID { get; private set; }

        public static Pair<DeviceConstants.SubParameters, byte> ToIndex(DeviceConstants.SubParameters subID, byte b = 0)
        {
            return new Pair<DeviceConstants.SubParameters, byte>(subID, b);
        }

        /// <summary>
        /// Replaces all earlier keys and any stored data. Dictionary.Add throws on a repeated ID in
        /// the list, and the entries added before it stay in place.
        /// </summary>
        public void CreateSubStore(List<DeviceConstants.SubParameters> subIDs)
        {
            lock (_lockObject)
            {
                _subMessageParameters.Clear();
                foreach (DeviceConstants.SubParameters subMessage in subIDs)
                {
                    _subMessageParameters.Add(ToIndex(subMessage), null);
                }
            }
        }

        /// <summary>
        /// Keeps existing keys; an ID already present makes Add throw.
        /// </summary>
        public void AppendSubStore(List<DeviceConstants.SubParameters> subIDs)
        {
            lock (_lockObject)
            {
                foreach (DeviceConstants.SubParameters subMessage in subIDs)
                {
                    _subMessageParameters.Add(ToIndex(subMessage), null);
                }
            }
        }

        public void CreateSubStore(List<Pair<DeviceConstants.SubParameters, byte>> subIDs)
        {
            lock (_lockObject)
            {
                _subMessageParameters.Clear();
                foreach (var subMessage in subIDs)
                {
                    _subMessageParameters.Add(subMessage, null);
                }
            }
        }

        public void AppendSubStore(List<Pair<DeviceConstants.SubParameters, byte>> subIDs)
        {
            lock (_lockObject)
            {
                foreach (var subMessage in subIDs)
                {
                    _subMessageParameters.Add(subMessage, null);
                }
            }
        }

        /// <summary>
        /// True for a registered key even if no data has been stored for it yet.
        /// </summary>
        public bool Exists(DeviceConstants.SubParameters subID)
        {
            return Exists(ToIndex(subID));
        }

        public bool Exists(Pair<DeviceConstants.SubParameters, byte> subID)
        {
            lock (_lockObject)
            {
                return _subMessageParameters.ContainsKey(subID);
            }
        }

        /// <summary>
        /// Returns 0 both for an unregistered key and for a registered one that still holds null.
        /// </summary>
        public int Size(DeviceConstants.SubParameters subID)
        {
            return Size(ToIndex(subID));
        }

        public int Size(Pair<DeviceConstants.SubParameters, byte> subID)
        {
            lock (_lockObject)
            {
                if (_subMessageParameters.ContainsKey(subID))
                {
                    var data = _subMessageParameters[subID];
                    if (data != null)
                        return data.Length;
                }

                return 0;
            }
        }

        public bool StoreSubParameter(DeviceConstants.SubParameters subID, byte[] parameterData)
        {
            return StoreSubParameter(ToIndex(subID), parameterData);
        }

        /// <summary>
        /// True when there is no entry with byte 0 for the ID, so the ID is registered only under
        /// other byte values or not at all; for example, an ID added only as (ID, 1) and (ID, 2)
        /// gives true.
        /// </summary>
        public bool NeedsChannelParameter(DeviceConstants.SubParameters id)
        {
            lock (_lockObject)
            {
                return !_subMessageParameters.ContainsKey(new Pair<DeviceConstants.SubParameters, byte>(id, 0x00));
            }
        }

        /// <summary>
        /// Writes only to registered keys. An unknown key is logged and false is returned, leaving
        /// the table unchanged.
        /// </summary>
        public bool StoreSubParameter(Pair<DeviceConstants.SubParameters, byte> subID, byte[] parameterData)
        {
            lock (_lockObject)
            {
                if (_subMessageParameters.ContainsKey(subID))
                {
                    _subMessageParameters[subID] = parameterData;
                    return true;
                }

                EventLogManager.DefaultLogger.RecordError(DeviceID.ToString(), "Pipe Error", "Invalid Sub Message", new Dictionary<string, object> { { "SubID", subID } }, null);
                return false;
            }
        }

        public byte[] RetrieveSubParameter(DeviceConstants.SubParameters subID)
        {
            return RetrieveSubParameter(ToIndex(subID));
        }

        /// <summary>
        /// Null means either there is no such key or nothing has been stored under it yet.
        /// </summary>
        public byte[] RetrieveSubParameter(Pair<DeviceConstants.SubParameters, byte> subID)
        {
            lock (_lockObject)
            {
                if (_subMessageParameters.ContainsKey(subID))
                {
                    return _subMessageParameters[subID];
                }
                return null;
            }
        }
    }
}
