/*
 * Reads the default settings file into an XmlSettingsCollection once, at construction. The view
 * then picks a device type, then one of its settings entries, and sees the values of the matching
 * definition listed. Choosing a device selects its first entry. Choosing an entry raises change
 * notices for the definition and its property list, both of which are recomputed on each read.
 * When the file is missing, Collection stays null and every list is empty.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.GenericMotorUI.ViewModels.XmlSettings
{
    /// <summary>
    /// Browses the installed default settings file: device types, the settings each offers, and
    /// the values of the chosen settings.
    /// </summary>
    public class XmlSettingsCollectionViewModel : ObservableObject
    {
        private XmlDeviceType _selectedDevice;
        private XmlSettingsType _selectedSettings;

        public XmlSettingsCollectionViewModel()
        {
            var filename = XmlSettingsFile.SettingsFilePath;
            if (File.Exists(filename))
            {
                using (var stream = File.OpenRead(filename))
                {
                    // A malformed file makes Deserialize throw, and the exception propagates out
                    // of the constructor.
                    Collection = (XmlSettingsCollection)new XmlSerializer(typeof(XmlSettingsCollection)).Deserialize(stream);
                }
            }
            // Goes through the setter, so the first device's first entry is chosen too; both stay
            // null when there are no devices.
            SelectedDevice = Devices.FirstOrDefault();
        }

        public XmlSettingsCollection Collection { get; }

        /// <summary>
        /// Without a collection, each read returns a new empty list.
        /// </summary>
        public List<XmlDeviceType> Devices => Collection?.Devices ?? new List<XmlDeviceType>();

        public XmlDeviceType SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                _selectedDevice = value;
                RaisePropertyChanged(() => SelectedDevice);
                SelectedSettings = value?.DeviceSettings.FirstOrDefault();
            }
        }

        public XmlSettingsType SelectedSettings
        {
            get { return _selectedSettings; }
            set
            {
                _selectedSettings = value;
                RaisePropertyChanged(() => SelectedSettings);
                RaisePropertyChanged(() => DeviceSettings);
                RaisePropertyChanged(() => Properties);
            }
        }

        /// <summary>
        /// The definition the chosen entry names (by its Settings alias, else its own name).
        /// </summary>
        public XmlDeviceSettings DeviceSettings
        {
            get
            {
                if (_selectedSettings == null || Collection == null)
                {
                    return null;
                }
                var name = string.IsNullOrEmpty(_selectedSettings.Settings) ? _selectedSettings.Name : _selectedSettings.Settings;
                // Example: an entry named A with Settings set to B looks up the definition named
                // B; no match gives null.
                return Collection.DeviceSettingsList.FirstOrDefault(item => item.Name == name);
            }
        }

        /// <summary>
        /// Each value of the definition as "Section.Name = value".
        /// </summary>
        public IEnumerable<string> Properties
        {
            get
            {
                var settings = DeviceSettings;
                if (settings == null)
                {
                    return Enumerable.Empty<string>();
                }
                // Each public property of the definition is treated as a section and null sections
                // are dropped. A section whose value is of a nested type is expanded one level
                // into its own properties, and any other value prints whole; for example, a nested
                // value with member V = 2 in section S gives "S.V = 2".
                return typeof(XmlDeviceSettings).GetProperties()
                    .Select(section => new { section.Name, Value = section.GetValue(settings) })
                    .Where(section => section.Value != null)
                    .SelectMany(section => section.Value.GetType().IsNested
                        ? section.Value.GetType().GetProperties().Select(item => $"{section.Name}.{item.Name} = {item.GetValue(section.Value)}")
                        : new[] { $"{section.Name} = {section.Value}" })
                    .ToList();
            }
        }
    }
}
