/*
 * Builds one shared settings store on first use by reading an XML file with XmlSerializer, then
 * answers lookups against the deserialized collection. Unknown XML attributes met while reading
 * are passed to the object being built, if it implements IUnknownAttributeHandler.
 * GetDeviceSettings resolves a device ID and name in two steps: first the device's named entry,
 * then a match by name in the shared settings list. A missing file or a failed deserialization
 * leaves the data null, so DevicesLoaded is false and every lookup returns null.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    public class DeviceSettings
    {
        #region Singleton Logic

        private static DeviceSettings _instance;
        public static DeviceSettings Instance
        {
            get
            {
                // The first check skips the lock once the instance exists. The second check inside
                // the lock stops two threads that both saw null from each building an instance.
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DeviceSettings();
                        }
                    }
                }
                return _instance;
            }
        }

        private DeviceSettings()
        {
            var filename = App.SettingPath("ThorlabsDefaultSettings.xml");
            // The result of LoadXML is discarded; callers find out whether loading worked through
            // DevicesLoaded.
            LoadXML(filename);
        }


        bool LoadXML(string filename)
        {
            if (!File.Exists(filename)) return false;
            bool retVal = false;
            using (var fs = File.Open(filename, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    var serializer = new XmlSerializer(typeof(XmlSettingsCollection));
                    serializer.UnknownAttribute += Serializer_UnknownAttribute;
                    // _data is assigned only when Deserialize succeeds; on an exception the catch
                    // returns false and the earlier value stays.
                    _data = (XmlSettingsCollection)serializer.Deserialize(fs);
                    retVal = DevicesLoaded;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return retVal;
        }

        private void Serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
            IUnknownAttributeHandler handlerSettings = e.ObjectBeingDeserialized as IUnknownAttributeHandler;
            handlerSettings?.OnUnknownAttributeFound(e.Attr.Name, e.Attr.Value);
        }
        private static object _instanceLock = new object();
        #endregion

        #region Public Interface

        public bool DevicesLoaded
        {
            get
            {
                // All three must hold: data present, at least one device and at least one settings
                // entry.
                return (_data != null && _data.Devices.Count > 0 && _data.DeviceSettingsList.Count>0);
            }
        }

        public XmlSettingsCollection DeviceCollection
        {
            get { return _data; }
        }

        public XmlDeviceSettings GetDeviceSettings(int deviceID, string name)
        {
            if (!DevicesLoaded) return null;

            var device = _data.Devices.FirstOrDefault(item => item.ID == deviceID);
            var sets = device?.DeviceSettings.FirstOrDefault(item => item.Name == name);
            if (sets == null) return null;

            // A device entry may point to a differently named settings block. For example, an
            // entry named "A" with Settings "B" resolves to block "B". If Settings is null or
            // empty, the entry's own name "A" is used.
            var settingsName = !string.IsNullOrEmpty(sets.Settings) ? sets.Settings : name;

            // Yields null when no block has that name, even though the device entry was found.
            return _data.DeviceSettingsList.FirstOrDefault(item => item.Name == settingsName);
        }

        #endregion

        #region Member Variables

        private XmlSettingsCollection _data;

        #endregion
    }
}
