/*
 * Describes auxiliary I/O port configuration at three levels: a per-port data record, a section
 * that holds one record, and an array section with one item per port. The item section keeps a
 * working copy and a defaults copy and moves its fields between them and a child XML element named
 * after the section. The array section relies on StdDeviceSettingsArray for its storage and adds
 * copying, resetting and indexed logging. In the record, PortNo and Index read and write the same
 * byte, so a port's number is its index.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using Thorlabs.MotionControl.PrivateInternal.Internal;
    using Thorlabs.MotionControl.Tools.Common;

    /// <summary>
    /// Array section over AuxIOPortConfigSettings items; the port count given to the constructor
    /// goes straight to the base class.
    /// </summary>
    public class AuxIOPortConfigSettingsArray : StdDeviceSettingsArray<AuxIOPortConfigSettings, AuxIOPortConfigSettingsData>
    {
        public AuxIOPortConfigSettingsArray(uint numOfPorts)
            : base(numOfPorts, DeviceSettingsSectionIDs.AuxIOPortConfigSettingsArray, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "AuxIOPortConfigArray", false)
        {
        }

        /// <summary>
        /// Copy constructor that hands the source to the base class; Clone depends on it to
        /// duplicate the whole array.
        /// </summary>
        public AuxIOPortConfigSettingsArray(DeviceSettingsSectionBase source)
            : base(source)
        {
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new AuxIOPortConfigSettingsArray(this);
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            AuxIOPortConfigSettingsArray src = source as AuxIOPortConfigSettingsArray;
            // Takes the source's item data through CopyItemsToData, so the source has to be this
            // same array type.
            CopyItemsToData((src)._data);
        }

        protected internal override void ResetSettings()
        {
            // Reset follows the same CopyItemsToData path as Copy, using the defaults as the
            // source.
            CopyItemsToData(_defaults);
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                for (int i = 0; i < _data.Count; ++i)
                {
                    // Each key carries the position in parentheses, so ports don't overwrite each
                    // other's entries; for i = 1 the keys become Mode(1), PortNo(1), SWState(1)
                    // and Index(1).
                    string ix = "(" + i.ToString() + ")";
                    logCollection.AddOrReplace("Mode" + ix, _data[i].Mode);
                    logCollection.AddOrReplace("PortNo" + ix, _data[i].PortNo);
                    logCollection.AddOrReplace("SWState" + ix, _data[i].SWState);
                    logCollection.AddOrReplace("Index" + ix, _data[i].Index);
                }
            }
        }
    }

    /// <summary>
    /// Per-port record that the item section stores, clones, compares and fills with defaults.
    /// </summary>
    public class AuxIOPortConfigSettingsData : IIndexed, IDefaultValueProvider<AuxIOPortConfigSettingsData>, ICloneable<AuxIOPortConfigSettingsData>
    {
        public AuxIOPortConfigSettingsData()
        { }

        public MOD_AuxIOPortMode _mode;
        public ushort _swState;
        /// <summary>
        /// Backing field for both PortNo and Index, so setting either one changes both; for
        /// example, Index = 3 makes PortNo read 3.
        /// </summary>
        public byte _portNo;     // == index

        public MOD_AuxIOPortMode Mode { get { return _mode; } set { _mode = value; } }

        public ushort SWState { get { return _swState; } set { _swState = value; } }
        public byte PortNo { get { return _portNo; } set { _portNo = value; } }

        public byte Index { get { return _portNo; } set { _portNo = value; } }

        public AuxIOPortConfigSettingsData Clone()
        {
            // MemberwiseClone makes a shallow, field-by-field copy of the record.
            return MemberwiseClone() as AuxIOPortConfigSettingsData;
        }

        public AuxIOPortConfigSettingsData GetDefaultValues()
        {
            // The defaults are mode MOD_AUXIOPORTMODE_SW, SWState 0 and Index 0, which also makes
            // PortNo 0; the settings class's static GetDefaultValues builds the same values and
            // should be kept matching.
            return new AuxIOPortConfigSettingsData() { Mode = MOD_AuxIOPortMode.MOD_AUXIOPORTMODE_SW,
                SWState = 0,
                Index = 0 };
        }

        public bool Equals(AuxIOPortConfigSettingsData that)
        {
            // Checks Mode, SWState and Index; PortNo needs no check of its own because it is the
            // same field as Index.
            return (that.Mode == Mode) && (that.SWState == SWState) && (that.Index == Index);
        }
    }

    public class AuxIOPortConfigSettings : StdDeviceSettings<AuxIOPortConfigSettingsData>, IArraySettingsItem<AuxIOPortConfigSettingsData>
    {
        /// <summary>
        /// Starts _data as a clone of freshly built defaults, so editing _data never touches
        /// _defaults.
        /// </summary>
        public AuxIOPortConfigSettings()
            : base(DeviceSettingsSectionIDs.AuxIOPortConfigSettingsItem, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "AuxIOPortConfig", ReadWriteOptions.All)
        {
            _defaults = new AuxIOPortConfigSettingsData().GetDefaultValues();
            _data = _defaults.Clone();
        }

        /// <summary>
        /// Copy constructor that clones only the source's data; the defaults are rebuilt, not taken
        /// from the source.
        /// </summary>
        public AuxIOPortConfigSettings(AuxIOPortConfigSettings source)
            : base(DeviceSettingsSectionIDs.AuxIOPortConfigSettingsItem, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "AuxIOPortConfig", ReadWriteOptions.All)
        {
            _defaults = new AuxIOPortConfigSettingsData().GetDefaultValues();
            _data = source._data.Clone();
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // Any other section type casts to null, and then the current data is kept.
            AuxIOPortConfigSettings src = source as AuxIOPortConfigSettings;
            if (src != null)
            {
                _data = src._data.Clone();
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new AuxIOPortConfigSettings(this);
        }

        public string ElementName { get { return Name; } }

        /// <summary>
        /// With overload set nothing is logged; otherwise the fields go in under bare keys, with no
        /// position suffix as the array uses.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("Mode", _data.Mode);
                logCollection.AddOrReplace("PortNo", _data.PortNo);
                logCollection.AddOrReplace("SWState", _data.SWState);
                logCollection.AddOrReplace("Index", _data.Index);
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref AuxIOPortConfigSettingsData data, AuxIOPortConfigSettingsData defaults, bool overrideSettings)
        {
            // The child is looked up with the flag cleared; if it is missing, false is returned
            // and data is left as passed in.
            XmlElement parent = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (parent != null)
            {
                ReadSettingsFromParentElement(parent, ref data, defaults);
                return true;
            }

            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, AuxIOPortConfigSettingsData data, AuxIOPortConfigSettingsData defaults, bool overrideSettings)
        {
            // Requests the child with the flag set, unlike ReadSettings.
            XmlElement parent = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (parent != null)
            {
                WriteSettingsToParentElement(parent, ref data, defaults);
            }
        }

        public void WriteSettingsToParentElement(XmlElement parent, ref AuxIOPortConfigSettingsData data, AuxIOPortConfigSettingsData defaults)
        {
            WriteValue(parent, "Mode", data.Mode, defaults.Mode);
            WriteValue(parent, "PortNo", data.PortNo, defaults.PortNo);
            WriteValue(parent, "SWState", data.SWState, defaults.SWState);
            // PortNo and Index are both written from the one field; Index is cast to int and
            // paired with -1 instead of its default.
            WriteValue(parent, "Index", (int)data.Index, -1); 
        }

        protected internal override void ResetSettings()
        {
            // Swaps in a fresh clone of the defaults rather than editing the current object.
            _data = _defaults.Clone();
        }

        protected internal override bool Compare(AuxIOPortConfigSettingsData data, AuxIOPortConfigSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        /// <summary>
        /// Returns the live _data object itself, so changes made through it alter this section.
        /// </summary>
        new public AuxIOPortConfigSettingsData Data()
        {
            return _data;
        }

        /// <summary>
        /// Builds the same values as the record's GetDefaultValues, only listed in another order;
        /// the constructors use the record's method, not this one.
        /// </summary>
        internal static AuxIOPortConfigSettingsData GetDefaultValues()
        {
            return new AuxIOPortConfigSettingsData()
            {
                Index = 0,
                Mode = MOD_AuxIOPortMode.MOD_AUXIOPORTMODE_SW,
                SWState = 0
            };
        }

        public void ReadSettingsFromParentElement(XmlElement parent, ref AuxIOPortConfigSettingsData data, AuxIOPortConfigSettingsData defaults)
        {
            data.Mode = ReadValue(parent, "Mode", defaults.Mode);
            data.PortNo = ReadValue(parent, "PortNo", defaults.PortNo);
            data.SWState = ReadValue(parent, "SWState", defaults.SWState);
            // PortNo and Index both store into _portNo, so whatever this last read returns
            // replaces the value the PortNo read stored.
            data.Index = ReadValue(parent, "Index", defaults.Index);
        }
    }
}
