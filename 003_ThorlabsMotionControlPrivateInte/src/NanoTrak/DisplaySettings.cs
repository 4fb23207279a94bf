using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.NanoTrak
{
    /// <summary>
    /// The collection of all shared and device specific settings 
    /// </summary>
    public class DisplaySettings : StdDeviceSettings<DisplaySettings.DisplaySettingsData>
    {
        #region Constructor
        /// <summary>
        /// Creates the section with the defaults in place, so a device whose configuration has no
        /// DisplaySettings element still starts with a known brightness.
        /// </summary>
        internal DisplaySettings()
            : base(DeviceSettingsSectionIDs.NanoTrakDisplaySettings, DeviceSettingsUseType.UseEitherSettings, "DisplaySettings",
                StdDeviceSettings<DisplaySettingsData>.ReadWriteOptions.All)
        {
            // Defaults are kept apart from the live values; ResetSettings copies them back and
            // Compare measures against them.
            _defaults = new DisplaySettingsData()
            {
                DisplayIntensity = 75,
            };
            // DisplaySettingsData is a struct, so this copies it. Later changes to _data leave
            // _defaults untouched.
            _data = _defaults;
        }

        #endregion

        #region Internals

        /// <summary>
        /// Copy constructor used by Clone. The defaults are rebuilt here rather than taken from the
        /// source, so every instance has the same defaults whatever the source holds.
        /// </summary>
        internal DisplaySettings(DisplaySettings source)
            : base(DeviceSettingsSectionIDs.NanoTrakDisplaySettings, DeviceSettingsUseType.UseEitherSettings, "DisplaySettings",
                StdDeviceSettings<DisplaySettingsData>.ReadWriteOptions.All)
        {
            _defaults = new DisplaySettingsData()
            {
                DisplayIntensity = 75,
            };
            // Struct assignment copies the values, so the clone and the source can then be edited
            // independently.
            _data = source._data;
        }

        /// <summary>
        /// A source of any other section type is ignored and the current values stay as they are.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            if (source is DisplaySettings s)
            {
                _data = s._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new DisplaySettings(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Stores/retrieves the 'Brightness' ...
        /// </summary>
        public short DisplayIntensity
        {
            // Reads and writes go straight to _data, so a value set here shows up in the next
            // WriteSettings or LogSettings call.
            get => _data.DisplayIntensity;
            set => _data.DisplayIntensity = value;
        }

        #endregion

        #region Logging

        /// <summary>
        /// Get key device unique values and put them into the supplied dictionary.
        /// This will be used in a message sent to the EventLog when certain operations occur such
        /// as device connected/disconnected/moved etc.
        /// </summary>
        /// <param name="logCollection"></param>
        /// <param name="overload"> </param>
        /// <remarks>
        /// This function should be implemented for each settings type.
        /// </remarks>
        public override void LogSettings(System.Collections.Generic.Dictionary<string, object> logCollection,
            bool overload)
        {
            // Nothing is added when overload is true, so only the caller's own entries are logged.
            if (!overload)
            {
                // AddOrReplace lets sections be logged again into the same dictionary without a
                // duplicate key.
                logCollection.AddOrReplace("DisplayIntensity", _data.DisplayIntensity);
            }
        }

        #endregion

        #region IConfigNodeBase Functions

        /// <summary>
        /// Reads the settings from the supplied XmlElement.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="data"> </param>
        /// <param name="defaults"> </param>
        /// <param name="overrideSettings"> </param>
        /// <returns></returns>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref DisplaySettingsData data,
            DisplaySettingsData defaults, bool overrideSettings)
        {
            // Passing false means a missing element is not created. Null is returned, and data
            // keeps its current values.
            var displaySettingsElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (displaySettingsElement != null)
            {
                // A missing DisplayIntensity value falls back to the default of 75 instead of
                // failing the read.
                data.DisplayIntensity = ReadValue(displaySettingsElement, "DisplayIntensity", defaults.DisplayIntensity);
                return true;
            }
            // False tells the caller that this section was not present in the configuration.
            return false;
        }

        /// <summary>
        /// Writes the settings into the supplied Xml element.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="data"> </param>
        /// <param name="defaults"> </param>
        /// <param name="overrideSettings"> </param>
        /// <returns></returns>
        protected internal override void WriteSettings(XmlElement xmlElement, DisplaySettingsData data,
            DisplaySettingsData defaults,
            bool overrideSettings)
        {
            // Passing true creates the element if it is missing, so a write always has a place to
            // go.
            var displaySettingsElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (displaySettingsElement != null)
            {
                // The current value is passed with its default, so WriteValue can compare the two.
                // The last argument is 4.
                WriteValue(displaySettingsElement, "DisplayIntensity", data.DisplayIntensity, defaults.DisplayIntensity, 4);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Struct Equals compares every field, so any field added to DisplaySettingsData is
        /// included in the comparison automatically.
        /// </summary>
        protected internal override bool Compare(DisplaySettingsData data, DisplaySettingsData defaults)
        {
            return data.Equals(defaults);
        }

        internal DisplaySettingsData Data()
        {
            return _data;
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// Holds only value types, so copying the struct gives a complete, independent snapshot.
        /// </summary>
        public struct DisplaySettingsData
        {
            public short DisplayIntensity;
        }

        #endregion
    }
}
