/*
 * Stores a fixed-length list of indexed settings items of type T as one section, with U handling
 * each item's XML element. The list length is set at construction. Afterwards, items are replaced
 * in place by SetData or by reading XML, and ValidateIndex maps each item's own index, one-based
 * or zero-based, to a list position. Reading accepts items in any order and skips those with
 * out-of-range indices. Writing rewrites every item, so the element order follows the list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Internal
{
    public abstract class StdDeviceSettingsArray<U, T> : StdDeviceSettings<IList<T>> where U : IArraySettingsItem<T>, new()
    where T : IIndexed, IDefaultValueProvider<T>, ICloneable<T>, new()
    { 
        public abstract override void LogSettings(Dictionary<string, object> logCollection, bool overload);

        /// <summary>
        /// True means item indices run from 1 to Count; false means they run from 0 to Count-1.
        /// </summary>
        internal bool _useOneBasedIndex = true;
        /// <summary>
        /// Creates numOfSets default items in both lists; for example, 3 items with one-based
        /// indexing get indices 1, 2 and 3.
        /// </summary>
        internal StdDeviceSettingsArray(uint numOfSets, DeviceSettingsSectionIDs id, DeviceSettingsUseType useType, string name, bool useOneBasedIndex) : base(id, useType, name)
        {
            _useOneBasedIndex = useOneBasedIndex;
            InitializeArrays(numOfSets);
        }

        /// <summary>
        /// Takes the indexing mode and length from the source and clones its data items. A source
        /// of another type yields empty lists with one-based indexing.
        /// </summary>
        internal StdDeviceSettingsArray(DeviceSettingsSectionBase source) : base(source.Id, source.UseType, source.Name)
        {
            StdDeviceSettingsArray<U, T> localSource = source as StdDeviceSettingsArray<U, T>;

            if (localSource != null)
            {
                _useOneBasedIndex = localSource._useOneBasedIndex;
            }
            InitializeArrays(localSource != null ? (uint)localSource._data.Count : 0);
            if (localSource != null)
            {
                CopyItemsToData(localSource._data);
            }
        }

        /// <summary>
        /// _data receives clones, so later edits to working items leave the defaults untouched.
        /// </summary>
        void InitializeArrays(uint numOfSets)
        {
            _defaults = new List<T>();
            _data = new List<T>();
            T tempForDefaultValue = new T();
            for (int index = 0; index < numOfSets; index++)
            {
                T item = tempForDefaultValue.GetDefaultValues();
                item.Index = (byte)index;
                if (_useOneBasedIndex)
                {
                    item.Index++;
                }
                _data.Add(item.Clone());
                _defaults.Add(item);
            }
        }

        /// <summary>
        /// Replaces items position by position with clones. _data must already hold at least
        /// source.Count entries, and any extra entries are left unchanged.
        /// </summary>
        protected void CopyItemsToData(IList<T> source)
        {
            for (int i = 0; i < source.Count; i++)
            {
                _data[i] = source[i].Clone();
            }
        }

        /// <summary>
        /// Each item returns to a clone of its default, and the list length stays the same.
        /// </summary>
        protected internal override void ResetSettings()
        {
            CopyItemsToData(_defaults);
        }


        /// <summary>
        /// Returns false only when the named array element is missing, which makes the caller reset
        /// to defaults. Each child element is read into a fresh item against that item's default
        /// values and then placed by its own index. File order therefore doesn't matter, and a
        /// later duplicate overwrites an earlier one. Items absent from the file keep their current
        /// values.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref IList<T> data, IList<T> defaults, bool overrideSettings)
        {
            var arrayElement = XmlUtilities.GetChildElement(xmlElement, Name);
            if (arrayElement != null)
            {
                U settingsItem = new U();
                for (XmlNode node = arrayElement.FirstChild; node != null; node = node.NextSibling)
                {
                    XmlElement element = node as XmlElement;
                    if (element == null)
                    {
                        continue;
                    }
                    T readItem = new T();
                    settingsItem.ReadSettingsFromParentElement(element, ref readItem, readItem.GetDefaultValues());
                    // An out-of-range index is logged as a warning, with the expected range
                    // shifted to the indexing base, such as 1 to 3 for three one-based items, and
                    // the element is skipped.
                    int readItemIndex = ValidateIndex(readItem.Index);
                    if (readItemIndex < 0)
                    {
                        int min = 0;
                        int read = readItem.Index;
                        int max = data.Count - 1;
                        if (_useOneBasedIndex)
                        {
                            min++;
                            max++;
                            read++;
                        }
                        EventLogManager.DefaultLogger.RecordWarning(DeviceSettingsEventGroup.ReadSettingsArrayError, "Read Settings Array Error", string.Format("Error reading {0} xml from file, settings index does not match device. Expected index range {1} to {2} found {3}", element.Name, min, max, read));
                        continue;
                    }
                    data[readItemIndex] = readItem;
                }
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, IList<T> data, IList<T> defaults, bool overrideSettings)
        {
            // All existing children are removed before writing, so the element ends up with
            // exactly one child per item, in list order.
            var parentElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (parentElement != null)
            {
                while (parentElement.HasChildNodes)
                {
                    parentElement.RemoveChild(parentElement.FirstChild);
                }
                U settingsItem = new U();
                for (int itemNumber = 0; itemNumber < data.Count; itemNumber++)
                {
                    T item = data[itemNumber];
                    XmlElement element = parentElement.OwnerDocument.CreateElement(settingsItem.ElementName);
                    parentElement.AppendChild(element);
                    T tempForDefaultValue = new T();
                    // Each item is written against fresh default values, not against the defaults
                    // argument.
                    settingsItem.WriteSettingsToParentElement(element, ref item, tempForDefaultValue.GetDefaultValues());
                }
            }
        }

        /// <summary>
        /// Compares items position by position with Equals across the length of defaults, and
        /// returns false at the first mismatch.
        /// </summary>
        protected internal override bool Compare(IList<T> data, IList<T> defaults)
        {
            for (int itemNumber = 0; itemNumber < defaults.Count; itemNumber++)
            {
                var defaultItem = defaults[itemNumber];
                var item = data[itemNumber];
                if (!defaultItem.Equals(item))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets the current parameters for a given settings set.
        /// </summary>
        /// <param name="index">Settings index.</param>
        /// <returns>the stored parameters.</returns>
        public T GetData(int index)
        {
            // On a bad index the error is logged and the first default item is returned instead.
            int localIndex = ValidateIndex(index);
            if (localIndex >= 0)
            {
                return _data[localIndex];
            }
            EventLogManager.DefaultLogger.RecordError(DeviceSettingsEventGroup.ReadDeviceSettings, "Settings array", string.Format("Error trying to get parameters with index {0}", index));
            return _defaults[0];
        }

        /// <summary>
        /// The item is placed by its own Index and stored as a clone, so later changes to the
        /// caller's item don't reach the list. A bad index logs an error and changes nothing.
        /// </summary>
        public void SetData(ref T set)
        {
            int localIndex = ValidateIndex(set.Index);
            if (localIndex >= 0)
            {
                _data[localIndex] = set.Clone();
                return;
            }
            EventLogManager.DefaultLogger.RecordError(DeviceSettingsEventGroup.ReadDeviceSettings, "Settings array", string.Format("Failed trying to set parameters with index {0}", set.Index));
        }

        /// <summary>
        /// Returns the number of settings sets in the settings array.
        /// </summary>
        public int Count
        {
            get { return _data.Count; }
        }

        /// <summary>
        /// Returns the list position or -1. With one-based indexing and three items, 1 maps to 0
        /// and 3 maps to 2, while 0 and 4 give -1. With zero-based indexing, 0 to 2 are accepted
        /// unchanged.
        /// </summary>
        protected int ValidateIndex(int index)
        {
            if (_useOneBasedIndex)
            {
                if (index > 0 && index <= _data.Count)
                {
                    return (index - 1);
                }
            }
            else
            {
                if (index >= 0 && index < _data.Count)
                {
                    return (index);
                }
            }
            return (-1);
        }
    }
}
