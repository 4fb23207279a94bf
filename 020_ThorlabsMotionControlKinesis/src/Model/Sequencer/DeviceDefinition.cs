/*
 * Describes one device taking part in a sequence and the settings used to restore it after a run.
 * The constructors fill it from a device reference, a live connected device or another definition,
 * and a parameterless constructor with public properties lets XML serialization rebuild it.
 * Because DeviceReference is not serialized, the DevicePrefix and SerialNo setters rebuild it once
 * both values are present. Static helpers look up definitions in a list by alias or reference and
 * pick the next free alias.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorUI.Models;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    [Serializable, XmlType("DeviceDefinition")]
    public class DeviceDefinition
    {
        /// <summary>
        /// The part number used when attempting to load the image
        /// </summary>
        string _partNumber;

        private int _devicePrefix;
        private string _serialNo;

        /// <remarks>This is required for deserialization</remarks>
        public DeviceDefinition()
        {
            PostSequenceDeviceOptions = PostSequenceRestoreTypes.None;

            _devicePrefix = 0;
            _serialNo = null;
        }

        /// <summary>
        /// The reference must be non-null, as its string form and device type are read at once.
        /// Validity starts as Invalid, restoring parameters defaults to true and the extended
        /// actuator copies the actuator name.
        /// </summary>
        public DeviceDefinition(string deviceAlias, DeviceReference deviceReference, string deviceName = "", string actuator = "")
        {
            DeviceReference = deviceReference;
            SerialNo = DeviceReference.ToString();
            DevicePrefix = DeviceReference.DeviceType;

            PostSequenceDeviceOptions = PostSequenceRestoreTypes.None;
            RestoreParameters = true;
            FullRestore = false;

            DeviceAlias = deviceAlias;
            DeviceName = deviceName;
            Actuator = actuator;
            ExtendedActuator = Actuator;
            IsValid = DeviceValidTypes.Invalid;
        }

        /// <summary>
        /// When device is null only the alias and the restore defaults are set and DeviceReference
        /// stays null. Otherwise the restore options come from the device itself.
        /// </summary>
        public DeviceDefinition(string deviceAlias, GenericDeviceHolder.GenericDevice device)
        {
            PostSequenceDeviceOptions = PostSequenceRestoreTypes.None;
            RestoreParameters = false;
            FullRestore = false;

            DeviceAlias = deviceAlias;

            if (device != null)
            {
                DeviceReference = device.ID;
                SerialNo = DeviceReference.ToString();
                DevicePrefix = DeviceReference.DeviceType;

                // Devices that use or are actuators take both actuator names from the stored
                // configuration for the device's full name: the generic name feeds Actuator, and
                // with it the Image lookup and UsesActuators.
                if (device.UsesActuators || device.IsActuator)
                {
                    DeviceConfiguration returnedConfiguration = DeviceConfigurationManager.Instance.GetDeviceConfiguration(device.ID.Fullname);
                    Actuator = returnedConfiguration.DeviceSettingsGenericName;
                    ExtendedActuator = returnedConfiguration.DeviceSettingsName;
                }
                else
                {
                    Actuator = "";
                }
                DeviceName = device.CoreDevice.DeviceName;
                IsValid = DeviceValidTypes.Valid;

                PostSequenceDeviceOptions = device.Device.CanRestorePreSequenceState();
                // RestoreParameters is true whenever the default restore flags are nonzero;
                // FullRestore only when they equal All.
                RestoreParameters = (uint)device.Device.DefaultRestorePreSequenceState() != 0;
                FullRestore = device.Device.DefaultRestorePreSequenceState() == PostSequenceRestoreTypes.All;
            }
        }

        public DeviceDefinition(DeviceDefinition source)
        {
            //Do not use UpdateCopy() because if device 
            //is invalid DevicePrefix will not get set.
            DeviceReference = source.DeviceReference;
            // Setting SerialNo and DevicePrefix from the copied reference keeps them consistent
            // with it.
            SerialNo = DeviceReference.ToString();
            DevicePrefix = DeviceReference.DeviceType;

            PostSequenceDeviceOptions = source.PostSequenceDeviceOptions;
            RestoreParameters = source.RestoreParameters;
            FullRestore = source.FullRestore;
            DeviceAlias = source.DeviceAlias;
            DeviceReference = source.DeviceReference;
            DeviceName = source.DeviceName;
            IsValid = source.IsValid;
            DevicePrefix = source.DevicePrefix;
            Actuator = source.Actuator;
        }

        /// <summary>
        /// Copies the device-specific state onto target, leaving the target's alias, serial number
        /// and extended actuator as they were.
        /// </summary>
        public void UpdateCopy(DeviceDefinition target)
        {
            target.DeviceReference = DeviceReference;
            target.DeviceName = DeviceName;
            target.IsValid = IsValid;
            target.DevicePrefix = DevicePrefix;
            target.Actuator = Actuator;
            target.PostSequenceDeviceOptions = PostSequenceDeviceOptions;
            target.RestoreParameters = RestoreParameters;
            target.FullRestore = FullRestore;
        }

        /// <summary>
        /// Returns null for a null, empty or under-8-character id. Text without a dash gives a
        /// reference with no channel; otherwise the part after the first dash is parsed as the
        /// channel, so "12345678-2" gives "12345678" with channel 2. A non-numeric channel part
        /// makes short.Parse throw.
        /// </summary>
        public static DeviceReference DeviceReferenceFromString(UInt16 devicePrefix, string deviceID)
        {
            if (string.IsNullOrEmpty(deviceID) || deviceID.Length < 8)
            {
                return null;
            }

            string[] devicepos = deviceID.Split('-');
            if (devicepos.Length < 2)
            {
                return new DeviceReference(devicePrefix, devicepos[0]);
            }
            else
            {
                short channel = short.Parse(devicepos[1]);
                return new DeviceReference(devicePrefix, devicepos[0], channel);
            }
        }

        [XmlAttribute]
        public string DeviceAlias { get; set; }
        public string DeviceName { get; set; }

        /// <summary>
        /// The part number is looked up once from Actuator and kept in _partNumber, so changing
        /// Actuator afterwards does not change the image.
        /// </summary>
        public BitmapImage Image
        {
            get
            {
                //no caching required as image store caches internally
                if (string.IsNullOrEmpty(_partNumber))
                {
                    _partNumber = DeviceSettingsManager.Instance.GetPartNumberForStage(Actuator);
                }
                return ActuatorImageStore.GetActuatorImage(_partNumber);
            }
        }

        public int DevicePrefix
        {
            get { return _devicePrefix; }
            // Whichever of DevicePrefix and SerialNo is set second rebuilds DeviceReference, and
            // only while it is still null and the prefix is positive, so an existing reference is
            // never replaced.
            set
            {
                _devicePrefix = value;

                if ((DeviceReference == null) && (_devicePrefix > 0) && !string.IsNullOrEmpty(_serialNo))
                {
                    DeviceReference = DeviceReferenceFromString((UInt16)_devicePrefix, _serialNo);
                }
            }
        }

        public string SerialNo
        {
            get { return _serialNo; }
            // Same rebuild rule as DevicePrefix, so the two XML values can be set in either order.
            set
            {
                _serialNo = value;

                if ((DeviceReference == null) && (_devicePrefix > 0) && !string.IsNullOrEmpty(_serialNo))
                {
                    DeviceReference = DeviceReferenceFromString((UInt16)_devicePrefix, _serialNo);
                }
            }
        }

        [XmlIgnore]
        public DeviceReference DeviceReference { get; set; }

        public string Actuator { get; set; }

        public string ExtendedActuator { get; set; }

        [XmlIgnore]
        public DeviceValidTypes IsValid { get; set; }

        [XmlIgnore]
        public bool UsesActuators
        {
            get { return !string.IsNullOrEmpty(Actuator); }
        }

        [XmlIgnore]
        public PostSequenceRestoreTypes PostSequenceDeviceOptions { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool RestoreParameters { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool FullRestore { get; set; }

        public enum DeviceValidTypes
        {
            Valid = 0,
            Invalid = 1,
            InvalidActuator = 2
        }

        /// <summary>
        /// Returns the alias of the first definition whose reference compares equal with ==, or
        /// null when none matches.
        /// </summary>
        public static string GetAlias(List<DeviceDefinition> deviceDefinitions, DeviceReference deviceReference)
        {
            return (from item in deviceDefinitions.AsEnumerable()
                    where item.DeviceReference == deviceReference
                    select item.DeviceAlias).FirstOrDefault();
        }

        /// <summary>
        /// Returns the first definition with the given alias, or null.
        /// </summary>
        public static DeviceDefinition GetDefinitionFromAlias(List<DeviceDefinition> deviceDefinitions, string alias)
        {
            return (from item in deviceDefinitions.AsEnumerable()
                    where item.DeviceAlias == alias
                    select item).FirstOrDefault();
        }

        public static DeviceDefinition GetDefinitionFromDeviceReference(List<DeviceDefinition> deviceDefinitions, DeviceReference deviceReference)
        {
            return (from item in deviceDefinitions.AsEnumerable()
                    where item.DeviceReference == deviceReference
                    select item).FirstOrDefault();
        }

        /// <summary>
        /// Tries Device001, Device002 and so on, returning the first name not already used; with
        /// aliases Device001 and Device003 it returns Device002.
        /// </summary>
        public static string GetNewDeviceAlias(List<DeviceDefinition> deviceDefinitions)
        {
            string newName;
            List<string> aliasList = (from item in deviceDefinitions
                                      select item.DeviceAlias).ToList();
            int cnt = 1;
            do
            {
                newName = string.Format("Device{0:000}", cnt++);
            }
            while (aliasList.Contains(newName));
            return newName;
        }

        public override string ToString()
        {
            return DeviceReference.ToString();
        }
    }
}
