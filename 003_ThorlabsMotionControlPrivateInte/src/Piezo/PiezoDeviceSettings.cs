/*
 * Keeps piezo controller settings sections that read from and write to XML, log their values and
 * reset to defaults. The sections are a list of PID constant sets placed by position and stored
 * index, a list of settle criteria looked up by criteria id, a single-criteria reader and writer,
 * and a maximum travel range. Each section keeps a working _data value beside a _defaults value:
 * ResetSettings puts the defaults back, and Compare reports whether the data still matches them.
 * The two list sections hand each XML child element to an item helper, PIDConstSettings or
 * PIDCriteriaSettingsItem, and rebuild all child elements on every write. Clone makes a new
 * section through a copy constructor, while Copy overwrites the existing data in place without
 * changing its length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

using System.Xml;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    /// <summary>
    /// Section holding a list of PID constant sets. InitializeArrays gives each set a
    /// PIDConstsIndex equal to its position, and both ReadSettings and SetData depend on that
    /// match.
    /// </summary>
    public class PIDConstSettingsArray : StdDeviceSettings<IList<PIDConstSettings.PPC_PIDConsts>>
    {
        /// <summary>
        /// Builds numOfPIDSets default sets. That count fixes the list length, and no later copy or
        /// read changes it.
        /// </summary>
        internal PIDConstSettingsArray(uint numOfPIDSets)
            : base(DeviceSettingsSectionIDs.PiezoPIDConstantsSettingsArray, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "PIDConstantsSets", ReadWriteOptions.All)
        {
            InitializeArrays(numOfPIDSets);
        }

        /// <summary>
        /// Copy constructor: it sizes both lists from the source's count, then copies the source's
        /// current sets over the fresh defaults. The clone keeps its own defaults but takes the
        /// source's data.
        /// </summary>
        internal PIDConstSettingsArray(DeviceSettingsSectionBase source)
            : base(DeviceSettingsSectionIDs.PiezoPIDConstantsSettingsArray, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "PIDConstantsSets", ReadWriteOptions.All)
        {
            PIDConstSettingsArray src = source as PIDConstSettingsArray;
            InitializeArrays((uint)src._data.Count);

            if (src != null)
            {
                CopyItemsToData(src._data);
            }
        }

        /// <summary>
        /// Rebuilds both lists, dropping any earlier data, with matching default sets: P, I, D and
        /// DFc of 100, derivative filter off, and PIDConstsIndex equal to the position. With three
        /// sets the indexes are 0, 1 and 2.
        /// </summary>
        private void InitializeArrays(uint numOfPIDSets)
        {
            _defaults = new List<PIDConstSettings.PPC_PIDConsts>();
            _data = new List<PIDConstSettings.PPC_PIDConsts>();

            for (int n = 0; n < numOfPIDSets; n++)
            {

                PIDConstSettings.PPC_PIDConsts pidConstSet = new PIDConstSettings.PPC_PIDConsts
                {
                    PIDConstsP = 100.0f,
                    PIDConstsI = 100.0f,
                    PIDConstsD = 100.0f,
                    PIDConstsDFc = 100.0f,
                    PIDDerivFilterOn = PIDConstSettings.PPC_DerivFilterState.DerivFilterOff,
                    PIDConstsIndex = (byte)n,
                };
                _data.Add(pidConstSet);
                _defaults.Add(pidConstSet);
            }
        }

        /// <summary>
        /// Overwrites _data position by position for source.Count entries. _data must be at least
        /// that long or the list indexer throws, and entries past source.Count keep their values.
        /// </summary>
        private void CopyItemsToData(IList<PIDConstSettings.PPC_PIDConsts> source)
        {
            for (int n = 0; n < source.Count; n++)
            {
                _data[n] = source[n];
            }
        }

        #region StdDeviceSettings implementation

        internal override DeviceSettingsSectionBase Clone()
        {
            return new PIDConstSettingsArray(this);
        }

        /// <summary>
        /// Copies in place without resizing, so the source must be a PIDConstSettingsArray no
        /// longer than this one.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            PIDConstSettingsArray src = source as PIDConstSettingsArray;
            CopyItemsToData(src._data);
        }

        /// <summary>
        /// Restores every set to the values built in InitializeArrays.
        /// </summary>
        protected internal override void ResetSettings()
        {
            CopyItemsToData(_defaults);
        }

        /// <summary>
        /// When overload is false, adds five values per set under keys ending in the position, such
        /// as "PIDConstsP(0)" and "PIDConstsIndex(0)", and replaces keys that already exist. When
        /// overload is true nothing is added.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (overload == false)
            {
                for (int n = 0; n < _data.Count; n++)
                {
                    string idx = "(" + n.ToString() + ")";
                    logCollection.AddOrReplace("PIDConstsP" + idx, _data[n].PIDConstsP);
                    logCollection.AddOrReplace("PIDConstsI" + idx, _data[n].PIDConstsI);
                    logCollection.AddOrReplace("PIDConstsD" + idx, _data[n].PIDConstsD);
                    logCollection.AddOrReplace("PIDConstsFilterEnabled" + idx, _data[n].PIDDerivFilterOn);
                    logCollection.AddOrReplace("PIDConstsIndex" + idx, _data[n].PIDConstsIndex);
                }
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref IList<PIDConstSettings.PPC_PIDConsts> data, IList<PIDConstSettings.PPC_PIDConsts> defaults, bool overrideSettings)
        {
            // If the section element is missing, the method returns false and data is left
            // unchanged.
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (element != null)
            {
                // One item helper reads every child element in turn.
                PIDConstSettings _itemSettings = new PIDConstSettings();

                // Only element nodes are read. Whitespace, comments and other node kinds are
                // skipped.
                for (XmlNode child = element.FirstChild; child != null; child = child.NextSibling)
                {
                    XmlElement childElement = child as XmlElement;
                    if (childElement == null)
                    {
                        continue;
                    }
                    // Each set starts empty and is filled from the child element, with the
                    // helper's Defaults used for values the element lacks.
                    PIDConstSettings.PPC_PIDConsts pid = new PIDConstSettings.PPC_PIDConsts();
                    _itemSettings.ReadSettingsFromParentElement(childElement, ref pid, _itemSettings.Defaults);
                    // Sets are placed by their stored index, not by their order in the file. With
                    // four sets, indexes 0 to 3 are accepted. Index 4 gives 5 > 4 and throws
                    // IndexOutOfRangeException, whose message reports the range 0 to 3 and the
                    // found value 4. Sets missing from the file keep their earlier values, and for
                    // a repeated index the last one read wins.
                    if (pid.PIDConstsIndex + 1 > data.Count)
                    {
                        throw new IndexOutOfRangeException(
                            string.Format("PIDConstSettings error reading xml, indexes do not match device, device may not function correctly. Expected index range 0 to {0} found {1}", 
                            data.Count - 1, 
                            pid.PIDConstsIndex));
                    }
                    data[pid.PIDConstsIndex] = pid; 
                }

                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, IList<PIDConstSettings.PPC_PIDConsts> data, IList<PIDConstSettings.PPC_PIDConsts> defaults, bool overrideSettings)
        {
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (element != null)
            {
                // Removing the old children first means the section ends up with exactly
                // data.Count sets and no leftovers from an earlier, longer list.
                while (element.HasChildNodes)
                {
                    element.RemoveChild(element.FirstChild);
                }

                PIDConstSettings _itemSettings = new PIDConstSettings();

                for (int n = 0; n < data.Count; n++ )
                {
                    PIDConstSettings.PPC_PIDConsts pid = data[n];

                    // Each set gets its own child element, named after the item helper's Name,
                    // which the helper then fills.
                    XmlElement parent = element.OwnerDocument.CreateElement(_itemSettings.Name);
                    element.AppendChild(parent);
                    _itemSettings.WriteSettingsToParentElement(parent, ref pid, _itemSettings.Defaults);
                }
            }
        }

        /// <summary>
        /// Checks only defaults.Count entries, so data must be at least that long. Returns false at
        /// the first set that is not Equal to its default.
        /// </summary>
        protected internal override bool Compare(IList<PIDConstSettings.PPC_PIDConsts> data, IList<PIDConstSettings.PPC_PIDConsts> defaults)
        {
            for (int n = 0; n < defaults.Count; n++)
            {
                var def = defaults[n];
                var dat = data[n];
                if (!def.Equals(dat))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Looks up by position; an index out of range throws from the list indexer.
        /// </summary>
        public PIDConstSettings.PPC_PIDConsts GetData(int index)
        {
            return _data[index];
        }

        /// <summary>
        /// Stores the set only when its own PIDConstsIndex equals the target position. For index 2,
        /// a set carrying 2 is stored. A set carrying 3 logs an error and resets position 2 to its
        /// default.
        /// </summary>
        public void SetData(ref PIDConstSettings.PPC_PIDConsts pIdSet, UInt16 index)
        {
            //overload to allow setting from device, and thus use of correct index
            if (pIdSet.PIDConstsIndex == index)
            {
                _data[index] = pIdSet;
            }
            else
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "PID Const SettingsArray", 
                    string.Format("Expected PID Index {0}, found {1} using default PID settings", index, pIdSet.PIDConstsIndex));
                _data[index] = _defaults[index];
            }
        }

        /// <summary>
        /// Return number of settinsg items for this instance.
        /// </summary>
        public int Count
        {
            get
            {
                return _data.Count;
            }
        }

    }

    /// <summary>
    /// This class is used to hold multiple definitions of configuration criteria for use with better settle functions
    /// immplements wrapper functions that allow it be used in a similar way to a Dictionary<key, value>
    /// </summary>
    public class PIDCriteriaSettingsArray : StdDeviceSettings<IList<PIDCriteria>>
    {
        /// <summary>
        /// Creates one criteria per supplied id, in the given order, with PIDConstIndex, Priority
        /// and TargetErrorWindow left at zero.
        /// </summary>
        internal PIDCriteriaSettingsArray(IList<byte> ids)
            : base(DeviceSettingsSectionIDs.PiezoPIDConstantsSettingsArray, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "PIDCriteriaSets", ReadWriteOptions.All)
        {
            InitializeArrays(ids);
        }

        /// <summary>
        /// Copy constructor: it rebuilds the lists from the source's criteria ids, then copies the
        /// source's criteria. A source of another type leaves both lists unset here.
        /// </summary>
        internal PIDCriteriaSettingsArray(DeviceSettingsSectionBase source)
            : base(DeviceSettingsSectionIDs.PiezoPIDConstantsSettingsArray, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "PIDCriteriaSets",  ReadWriteOptions.All)
        {
            PIDCriteriaSettingsArray src = source as PIDCriteriaSettingsArray;
            if (src != null)
            {
                InitializeArrays(src._data.Select(x => x.CriteriaId).ToList());
                CopyItemsToData(src._data);
            }
        }

        /// <summary>
        /// Because PIDCriteria is a class, _data and _defaults receive the same instance at each
        /// position. Replacing an entry through SetData leaves its default alone, but changing a
        /// property on an entry returned by FindData also changes the default.
        /// </summary>
        private void InitializeArrays(IList<byte> ids)
        {
            _defaults = new List<PIDCriteria>();
            _data = new List<PIDCriteria>();

            for (int i = 0; i < ids.Count; i++)
            {
                PIDCriteria crit = new PIDCriteria();
                if (ids[i] > Byte.MaxValue)
                {
                    throw new OverflowException(string.Format("value of identifier to great for PIDCriteria must be less than {0}", Byte.MaxValue));
                }
                crit.CriteriaId = ids[i];
                _data.Add(crit);
                _defaults.Add(crit);
            }
            
        }

        /// <summary>
        /// Logs four values per criteria under keys ending in the list position, such as
        /// "CriteriaId(0)". The suffix is the position, not the criteria id.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (overload == false)
            {
                for (int n = 0; n < _data.Count; n++)
                {
                    string idx = "(" + n.ToString() + ")";
                    logCollection.AddOrReplace("CriteriaId" + idx, _data[n].CriteriaId);
                    logCollection.AddOrReplace("PIDConstIndex" + idx, _data[n].PIDConstIndex);
                    logCollection.AddOrReplace("Priority" + idx, _data[n].Priority);
                    logCollection.AddOrReplace("TargetErrorWindow" + idx, _data[n].TargetErrorWindow);
                }
            }
        }

        /// <summary>
        /// PIDCriteria declares no Equals override, so an entry matches its default only when it is
        /// the very same instance. A criteria stored through SetData counts as different even when
        /// its values are equal. Only defaults.Count entries are checked.
        /// </summary>
        protected internal override bool Compare(IList<PIDCriteria> data, IList<PIDCriteria> defaults)
        {
            for (int n = 0; n < defaults.Count; n++)
            {
                var def = defaults[n];
                var dat = data[n];
                if (!def.Equals(dat))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies by position the references to the source's PIDCriteria instances, so both
        /// sections then share those objects. _data must be at least source.Count long.
        /// </summary>
        private void CopyItemsToData(IList<PIDCriteria> source)
        {
            for (int n = 0; n < source.Count; n++)
            {
                _data[n] = source[n];
            }
        }

        /// <summary>
        /// After a reset, _data holds the default instances themselves.
        /// </summary>
        protected internal override void ResetSettings()
        {
            CopyItemsToData(_defaults);
        }

        /// <summary>
        /// Return number of settinsg items for this instance.
        /// </summary>
        public int Count
        {
            get
            {
                return _data.Count;
            }
        }

        /// <summary>
        /// Key list wrapper to make this instance act similar Dictionary of key, value pairs
        /// </summary>
        public IList<int> Keys
        {
            get
            {
                // Builds a new list on every call, in list order, widening each byte id to int.
                // Repeated ids appear as often as they occur.
                return _data.Select(c => (int)c.CriteriaId).ToList();
            }
        }

        /// <summary>
        /// Find the criteria with the supplied key, wrapper to act similar to a Dictionary<key,value>
        /// </summary>
        /// <param name="key">the PIDCriteriaId of the criteria</param>
        /// <returns>The criteria with he supplied key, null if no such key</returns>
        public PIDCriteria FindData(int key)
        {
            try
            {
                // First returns the earliest criteria whose id matches. When none matches it
                // throws; that exception is caught here, logged and turned into null, so callers
                // must check for null.
                return _data.First(crit => crit.CriteriaId == key);
            }
            catch (Exception)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "PIDCriteriaSettingsArray",
                    string.Format("Unknown key {0} in settings", key));
                return null;
            }
        }

        /// <summary>
        /// Dictionary like wrapper to set the value of the supplied key, uses the criteria id as an index
        /// </summary>
        /// <param name="data"></param>
        public void SetData(PIDCriteria data)
        {
            // Replaces the first entry whose CriteriaId matches. The list never grows, so an
            // unknown id only logs an error and changes nothing.
            for (int i = 0; i < _data.Count; i++)
            {
                if(_data[i].CriteriaId == data.CriteriaId)
                {
                    _data[i] = data;
                    return;
                }
            }
            EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "PIDCriteriaSettingsArray",
                string.Format("Unknown criteria id {0} in settings file using default PID criteria", data.CriteriaId));
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref IList<PIDCriteria> data, IList<PIDCriteria> defaults, bool overrideSettings)
        {
            // If the section element is missing, the method returns false and nothing is read.
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (element != null)
            {
                PIDCriteriaSettingsItem _itemSettings = new PIDCriteriaSettingsItem();

                for (XmlNode child = element.FirstChild; child != null; child = child.NextSibling)
                {
                    XmlElement childElement = child as XmlElement;
                    if (childElement == null)
                    {
                        continue;
                    }
                    // Each child is read against an all-zero PIDCriteria as its defaults.
                    PIDCriteria crit = new PIDCriteria();
                    _itemSettings.ReadSettingsFromParentElement(childElement, ref crit, new PIDCriteria());
                    // Each criteria is placed through SetData, which matches by CriteriaId against
                    // this instance's own list. Ids that are not already present are logged and
                    // dropped, and a repeated id leaves the last one read.
                    SetData(crit);
                }

                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, IList<PIDCriteria> data, IList<PIDCriteria> defaults, bool overrideSettings)
        {
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (element != null)
            {
                while (element.HasChildNodes)
                {
                    // Removing the old children first means the section ends up with exactly one
                    // child per criteria in data.
                    element.RemoveChild(element.FirstChild);
                }

                PIDCriteriaSettingsItem _itemSettings = new PIDCriteriaSettingsItem();

                for (int n = 0; n < data.Count; n++)
                {
                    PIDCriteria crit = data[n];

                    XmlElement parent = element.OwnerDocument.CreateElement(_itemSettings.Name);
                    element.AppendChild(parent);
                    // Each criteria is written against an all-zero PIDCriteria as its defaults.
                    _itemSettings.WriteSettingsToParentElement(parent, ref crit, new PIDCriteria());
                }
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new PIDCriteriaSettingsArray(this);
        }

        /// <summary>
        /// Copies in place by position; the source must be a PIDCriteriaSettingsArray no longer
        /// than this one.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            PIDCriteriaSettingsArray src = source as PIDCriteriaSettingsArray;
            CopyItemsToData(src._data);
        }
    }

    /// <summary>
    /// class used as paramater for PIDCriteriaSettingsArray to setup criteria to be used with better settle functions
    /// </summary>
    public class PIDCriteria
    {
        /// <summary>
        /// id of the criteria
        /// </summary>
        public byte CriteriaId { get; set; }

        /// <summary>
        /// Id of the PID constants to use when using this criteria
        /// </summary>
        public UInt16 PIDConstIndex { get; set; }

        /// <summary>
        /// Priority of this criteria, when multiple criteria with the same ID are supplied to a function, criteria with higher priority is used
        /// </summary>
        public UInt16 Priority { get; set; }

        /// <summary>
        /// the window in encoder counts from target, that the target position is allowed to be settled within
        /// </summary>
        public UInt16 TargetErrorWindow { get; set; }
    }

    /// <summary>
    /// class used to read and write
    /// </summary>
    public class PIDCriteriaSettingsItem : StdDeviceSettings<PIDCriteria>
    {
        /// <summary>
        /// Reads and writes a single criteria. Its Name, "PIDCriteria", is also the element name
        /// that ReadSettingsFromParentElement requires on each element it is given.
        /// </summary>
        internal PIDCriteriaSettingsItem()
            : base(DeviceSettingsSectionIDs.PiezoPIDConstSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.OnlyUseDeviceSettings, "PIDCriteria", ReadWriteOptions.All)
        {

        }

        /// <summary>
        /// Keys carry no position suffix, so logging another item into the same collection replaces
        /// these entries.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (overload == false)
            {
                logCollection.AddOrReplace("CriteriaID", _data.CriteriaId);
                logCollection.AddOrReplace("PIDConstIndex", _data.PIDConstIndex);
                logCollection.AddOrReplace("Priority", _data.Priority);
                logCollection.AddOrReplace("TargetErrorWindow", _data.TargetErrorWindow);
            }
        }

        /// <summary>
        /// Looks for a child named Name under xmlElement. ReadSettingsFromParentElement, by
        /// contrast, expects to be handed that element itself.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref PIDCriteria data, PIDCriteria defaults, bool overrideSettings)
        {
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);

            if (element != null)
            {
                ReadSettingsFromParentElement(element, ref data, defaults);
                return true;
            }
            return false;
        }

        internal void ReadSettingsFromParentElement(XmlElement element, ref PIDCriteria data, PIDCriteria defaults)
        {
            try
            {
                // An element with any other name throws an XmlException, which the catch below
                // logs.
                if (Name != element.Name)
                {
                    throw new System.Xml.XmlException("Error reading xml expected parent element " + Name + " found " + element.Name);
                }
                // Fields are read in this order, so an exception partway through leaves the
                // earlier fields set and the later ones unchanged.
                data.CriteriaId = ReadValue<byte>(element, "CriteriaID", defaults.CriteriaId);
                data.PIDConstIndex = ReadValue<UInt16>(element, "PIDConstIndex", defaults.PIDConstIndex);
                data.Priority = ReadValue<UInt16>(element, "Priority", defaults.Priority);
                data.TargetErrorWindow = ReadValue<UInt16>(element, "TargetErrorWindow", defaults.TargetErrorWindow);
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so PIDCriteriaSettingsArray.ReadSettings
                // still receives the criteria and places it through SetData.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "PIDCriteriaSettingsArray", ex);
            }
        }

        /// <summary>
        /// Writes under the same four names that ReadSettingsFromParentElement reads, so a written
        /// criteria reads back into the same fields.
        /// </summary>
        internal void WriteSettingsToParentElement(XmlElement parent, ref PIDCriteria data, PIDCriteria defaults)
        {
            WriteValue(parent, "CriteriaID", data.CriteriaId, defaults.CriteriaId);
            WriteValue(parent, "PIDConstIndex", data.PIDConstIndex, defaults.PIDConstIndex);
            WriteValue(parent, "Priority", data.Priority, defaults.Priority);
            WriteValue(parent, "TargetErrorWindow", data.TargetErrorWindow, defaults.Priority);
        }

        /// <summary>
        /// Writes into the child named Name, obtained from GetChildElement with its create flag
        /// set.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, PIDCriteria data, PIDCriteria defaults, bool overrideSettings)
        {
            WriteSettingsToParentElement(XmlUtilities.GetChildElement(xmlElement, Name, true), ref data, defaults);
        }

        /// <summary>
        /// Afterwards _data refers to the same PIDCriteria object as _defaults.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// With no Equals override on PIDCriteria, this is true only when both refer to the same
        /// instance.
        /// </summary>
        protected internal override bool Compare(PIDCriteria data, PIDCriteria defaults)
        {
            return data.Equals(defaults);
        }

        /// <summary>
        /// Ignores a source of another type. Otherwise this item shares the source's PIDCriteria
        /// instance instead of copying its fields.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            if (source is PIDCriteriaSettingsItem src)
            {
                _data = src._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            // The clone shares this item's PIDCriteria instance, so changing a property through
            // one shows in the other.
            return new PIDCriteriaSettingsItem { _data = _data };
        }
    }

    /// <summary>
    /// Single-value section for the maximum travel range. Its data is a struct, so each assignment
    /// copies the value.
    /// </summary>
    public class PiezoTravelRangeSettings : StdDeviceSettings<PiezoTravelRangeSettings.TravelRangeSettingsData>
    {
        internal PiezoTravelRangeSettings() :
            base(DeviceSettingsSectionIDs.PiezoTravelRangeSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.OnlyUseDeviceSettings, "PiezoTravelRangeSettings", ReadWriteOptions.All)
        {

            // The default range is zero, and the data starts as a copy of that default.
            _defaults = new TravelRangeSettingsData { MaxTravelRange = 0M };
            _data = _defaults;
        }

        /// <summary>
        /// Copy constructor: it takes a copy of the source's data and sets up its own zero default.
        /// </summary>
        internal PiezoTravelRangeSettings(PiezoTravelRangeSettings source) :
            base(DeviceSettingsSectionIDs.PiezoTravelRangeSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.OnlyUseDeviceSettings, "PiezoTravelRangeSettings", ReadWriteOptions.All)
        {

            _defaults = new TravelRangeSettingsData { MaxTravelRange = 0M };
            _data = source._data;
        }

        /// <summary>
        /// A source of another type is ignored.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            PiezoTravelRangeSettings src = source as PiezoTravelRangeSettings;
            if (src != null)
            {
                _data = src._data;
            }
        }


        #region DeviceSettingsSectionBase Implementation

        internal override DeviceSettingsSectionBase Clone()
        {
            return new PiezoTravelRangeSettings(this);
        }

        #endregion

        /// <summary>
        /// The setter changes only this section's data and leaves the default untouched.
        /// </summary>
        public decimal MaxTravelRange 
        {
            get
            {
                return _data.MaxTravelRange;
            }
            set
            {
                _data.MaxTravelRange = value;
            }
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (overload == false)
            {
                logCollection.AddOrReplace("MaxTravelRange", _data.MaxTravelRange);
            }
        }


        protected internal override bool ReadSettings(XmlElement xmlElement, ref TravelRangeSettingsData data, TravelRangeSettingsData defaults, bool overrideSettings)
        {
            // If the section element is missing, the method returns false and data is left
            // unchanged.
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);

            if (element != null)
            {
                data.MaxTravelRange = ReadValue(element, "MaxTravelRange", defaults.MaxTravelRange);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, TravelRangeSettingsData data, TravelRangeSettingsData defaults, bool overrideSettings)
        {
 	        XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (element != null)
            {
                WriteValue(element, "MaxTravelRange", data.MaxTravelRange, defaults.MaxTravelRange);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        protected internal override bool Compare(TravelRangeSettingsData data, TravelRangeSettingsData defaults)
        {
            // Struct Equals compares field values, so this is true only while MaxTravelRange
            // equals the default. For example, 0M data against the 0M default gives true.
            return data.Equals(defaults);
        }

        /// <summary>
        /// Returns a copy of the struct, so changing the result does not change the section.
        /// </summary>
        internal TravelRangeSettingsData Data()
        {
            return _data;
        }

        public struct TravelRangeSettingsData
        {
            public decimal MaxTravelRange;
        };


    }


}
