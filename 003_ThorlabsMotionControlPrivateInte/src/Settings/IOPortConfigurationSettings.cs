/*
 * Describes I/O port configuration at three levels: a per-port record holding mode, source and
 * port number, a section that holds one record, and an array section with one item per port. The
 * item section keeps working and default records and moves their fields to and from a child XML
 * element named after the section. The array section relies on StdDeviceSettingsArray for storage
 * and adds copying, resetting and logging with a position suffix. PortNo and Index share one byte
 * field, so a port's number is its index.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using Thorlabs.MotionControl.PrivateInternal.Internal;
    using Thorlabs.MotionControl.Tools.Common;

    /// <summary>
    /// Array section over IOPortConfigSettings items, sized by the port count passed to the base
    /// class.
    /// </summary>
    public class IOPortConfigSettingsArray : StdDeviceSettingsArray<IOPortConfigSettings, IOPortConfigSettingsData>
    {
        public IOPortConfigSettingsArray(uint numOfPorts)
            : base(numOfPorts, DeviceSettingsSectionIDs.IOPortConfigSettingsArray, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "IOPortConfigArray", false)
        {
        }
        /// <summary>
        /// Copy constructor that passes the source to the base class; Clone depends on it.
        /// </summary>
        public IOPortConfigSettingsArray(DeviceSettingsSectionBase source)
            : base(source)
        {
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new IOPortConfigSettingsArray(this);
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            IOPortConfigSettingsArray src = source as IOPortConfigSettingsArray;
            // Copies the source's item data through CopyItemsToData, so the source has to be this
            // same array type.
            CopyItemsToData((src)._data);
        }

        protected internal override void ResetSettings()
        {
            // Reset uses the same item-copy path, with the defaults as the source.
            CopyItemsToData(_defaults);
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                for (int i = 0; i < _data.Count; ++i)
                {
                    // The position suffix keeps ports apart in the log; for i = 0 the keys are
                    // Mode(0), PortNo(0), Source(0) and Index(0).
                    string ix = "(" + i.ToString() + ")";
                    logCollection.AddOrReplace("Mode" + ix, _data[i].Mode);
                    logCollection.AddOrReplace("PortNo" + ix, _data[i].PortNo);
                    logCollection.AddOrReplace("Source" + ix, _data[i].Source);
                    logCollection.AddOrReplace("Index" + ix, _data[i].Index);
                }
            }
        }
    }

    /// <summary>
    /// Per-port record that the item section stores, clones, compares and fills with defaults.
    /// </summary>
    public class IOPortConfigSettingsData : IIndexed, IDefaultValueProvider<IOPortConfigSettingsData>, ICloneable<IOPortConfigSettingsData>
    {
        public IOPortConfigSettingsData()
        { }

        public MOD_IOPortMode _mode;
        public MOD_IOPortSource _source;
        /// <summary>
        /// Backing field for both PortNo and Index; setting Index = 2 makes PortNo read 2 as well.
        /// </summary>
        public byte _portNo;     // == index

        public MOD_IOPortMode Mode { get { return _mode; } set { _mode = value; } }
        public MOD_IOPortSource Source { get { return _source; } set { _source = value; } }
        public byte PortNo { get { return _portNo; } set { _portNo = value; } }

        public byte Index { get { return _portNo; } set { _portNo = value; } }

        public IOPortConfigSettingsData Clone()
        {
            // MemberwiseClone makes a shallow, field-by-field copy.
            return MemberwiseClone() as IOPortConfigSettingsData;
        }

        public IOPortConfigSettingsData GetDefaultValues()
        {
            // The defaults are mode MOD_IOPORTMODE_DIGIN, source MOD_IOPORTSOURCE_SOFTWARE and
            // Index 0, so PortNo is 0 too; the settings class's static GetDefaultValues repeats
            // these values and has to agree with them.
            return new IOPortConfigSettingsData() { Mode = MOD_IOPortMode.MOD_IOPORTMODE_DIGIN,
                Source = MOD_IOPortSource.MOD_IOPORTSOURCE_SOFTWARE,
                Index = 0 };
        }

        public bool Equals(IOPortConfigSettingsData that)
        {
            // Checks Mode, Source and Index; Index covers PortNo because both properties share one
            // field.
            return (that.Mode == Mode) && (that.Source == Source) && (that.Index == Index);
        }
    }

    public class IOPortConfigSettings : StdDeviceSettings<IOPortConfigSettingsData>, IArraySettingsItem<IOPortConfigSettingsData>
    {
        /// <summary>
        /// Clones the freshly built defaults into _data, so the two records stay separate.
        /// </summary>
        public IOPortConfigSettings()
            : base(DeviceSettingsSectionIDs.IOPortConfigSettingsItem, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "IOPortConfig", ReadWriteOptions.All)
        {
            _defaults = new IOPortConfigSettingsData().GetDefaultValues();
            _data = _defaults.Clone();
        }

        /// <summary>
        /// Copy constructor that clones only the source's data and rebuilds the defaults.
        /// </summary>
        public IOPortConfigSettings(IOPortConfigSettings source)
            : base(DeviceSettingsSectionIDs.IOPortConfigSettingsItem, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "IOPortConfig", ReadWriteOptions.All)
        {
            _defaults = new IOPortConfigSettingsData().GetDefaultValues();
            _data = source._data.Clone();
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A section of another type casts to null, and the current data is then kept.
            IOPortConfigSettings src = source as IOPortConfigSettings;
            if (src != null)
            {
                _data = src._data.Clone();
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new IOPortConfigSettings(this);
        }

        public string ElementName { get { return Name; } }

        /// <summary>
        /// Nothing is logged when overload is set; otherwise the keys carry no position suffix,
        /// unlike the array's.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("Mode", _data.Mode);
                logCollection.AddOrReplace("PortNo", _data.PortNo);
                logCollection.AddOrReplace("Source", _data.Source);
                logCollection.AddOrReplace("Index", _data.Index);
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref IOPortConfigSettingsData data, IOPortConfigSettingsData defaults, bool overrideSettings)
        {
            // The child is looked up with the flag cleared; if it is absent, false is returned and
            // data is left untouched.
            XmlElement parent = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (parent != null)
            {
                ReadSettingsFromParentElement(parent, ref data, defaults);
                return true;
            }

            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, IOPortConfigSettingsData data, IOPortConfigSettingsData defaults, bool overrideSettings)
        {
            // Requests the child with the flag set, unlike the read path.
            XmlElement parent = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (parent != null)
            {
                WriteSettingsToParentElement(parent, ref data, defaults);
            }
        }

        public void WriteSettingsToParentElement(XmlElement parent, ref IOPortConfigSettingsData data, IOPortConfigSettingsData defaults)
        {
            WriteValue(parent, "Mode", data.Mode, defaults.Mode);
            WriteValue(parent, "PortNo", data.PortNo, defaults.PortNo);
            WriteValue(parent, "Source", data.Source, defaults.Source);
            // Index is written from the same field as PortNo, cast to int and paired with -1
            // instead of defaults.Index.
            WriteValue(parent, "Index", (int)data.Index, -1); 
        }

        protected internal override void ResetSettings()
        {
            // Replaces _data with a new clone of the defaults rather than mutating it.
            _data = _defaults.Clone();
        }

        protected internal override bool Compare(IOPortConfigSettingsData data, IOPortConfigSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        /// <summary>
        /// Hands back the live _data object, not a copy.
        /// </summary>
        new public IOPortConfigSettingsData Data()
        {
            return _data;
        }

        /// <summary>
        /// Builds the same values as IOPortConfigSettingsData.GetDefaultValues; the constructors
        /// call the record's method, not this one.
        /// </summary>
        internal static IOPortConfigSettingsData GetDefaultValues()
        {
            return new IOPortConfigSettingsData()
            {
                Index = 0,
                Mode = MOD_IOPortMode.MOD_IOPORTMODE_DIGIN,
                Source = MOD_IOPortSource.MOD_IOPORTSOURCE_SOFTWARE
            };
        }

        public void ReadSettingsFromParentElement(XmlElement parent, ref IOPortConfigSettingsData data, IOPortConfigSettingsData defaults)
        {
            data.Mode = ReadValue(parent, "Mode", defaults.Mode);
            data.PortNo = ReadValue(parent, "PortNo", defaults.PortNo);
            // Unlike the other reads, this one passes the field name again as a fourth argument.
            data.Source = ReadValue(parent, "Source", defaults.Source, "Source");
            // Read last, so its result replaces what the PortNo read stored in the shared field.
            data.Index = ReadValue(parent, "Index", defaults.Index);
        }
    }
}
