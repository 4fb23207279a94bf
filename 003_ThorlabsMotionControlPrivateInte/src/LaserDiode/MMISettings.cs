using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;

using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.LaserDiode
{
    /// <summary>
    /// The MMISettings stores the display intensity setting of the device.
    /// <para> This class can be read, set, get as desired.</para>
    /// </summary>
    public class MMISettings : StdDeviceSettings<short>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MMISettings"/> class.
        /// </summary>
        internal MMISettings()
            : base(DeviceSettingsSectionIDs.KCubeMMI, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "KCubeMMI", ReadWriteOptions.All)
        {
            // The display intensity defaults to 60, both as the default and as the starting value.
            // No range is enforced here or in the setter.
            _defaults = 60;
            _data = 60;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MMISettings"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        internal MMISettings(MMISettings source)
            : base(DeviceSettingsSectionIDs.KCubeMMI, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "KCubeMMI", ReadWriteOptions.All)
        {
            // Only the current value comes from source. The default of 60 is set again.
            _defaults = 60;
            _data = source._data;
        }

        /// <summary>
        /// Copies this instance settings (removing options).
        /// </summary>
        /// <param name="source">The source device settings section.</param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A source of any other type, or a null source, is ignored and leaves _data unchanged.
            MMISettings informationSettings = source as MMISettings;
            if (informationSettings != null)
            {
                _data = informationSettings._data;
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A new instance of the setting.</returns>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new MMISettings(this);
        }

        /// <summary>
        /// Gets or sets the display intensity.
        /// </summary>
        /// <value>The display intensity.</value>
        public short DisplayIntensity
        {
            get { return _data; }
            // Any short value is accepted, including negative ones. No clamping is done here.
            set { _data = value; }
        }

        /// <summary>
        /// Log any saved settings.  Called when some problem is found.
        /// </summary>
        /// <param name="logCollection">The  dictionary of settings to log.</param>
        /// <param name="overload">set to false</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("DisplayIntensity", _data);
            }
        }

        /// <summary>
        /// Reads settings from the given data settings.
        /// </summary>
        /// <param name="xmlElement">the xml element.</param>
        /// <param name="data">The data to read.</param>
        /// <param name="defaults">The default values to use.</param>
        /// <param name="overrideSettings">if set to <c>true</c> [override settings].</param>
        /// <returns><c>true</c> if settings were read, <c>false</c> otherwise.</returns>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref short data, short defaults, bool overrideSettings)
        {
            // A missing element is not created. This returns false and leaves data as it was.
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (element != null)
            {
                // If the element exists without a DisplayIntensity value, the default is returned.
                data = ReadValue(element, "DisplayIntensity", defaults);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the settings to the given data settings.
        /// </summary>
        /// <param name="xmlElement">the xml element.</param>
        /// <param name="data">The data to write.</param>
        /// <param name="defaults">The default values to use.</param>
        /// <param name="overrideSettings">if set to <c>true</c> [override settings].</param>
        protected internal override void WriteSettings(XmlElement xmlElement, short data, short defaults, bool overrideSettings)
        {
            // The child element is created if needed, so writing always targets a named element.
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (element != null)
            {
                WriteValue(element, "DisplayIntensity", data, defaults, 4);
            }
        }

        /// <summary>
        /// Resets the settings to their defaults.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Compares the specified data value to the default value.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="defaults">The defaults.</param>
        /// <returns><c>true</c> if the values are the same, <c>false</c> otherwise.</returns>
        protected internal override bool Compare(short data, short defaults)
        {
            return data.Equals(defaults);
        }
    }
}
