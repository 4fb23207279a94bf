/*
 * Exposes a device's IO port configuration settings as a list of public port entries, each holding
 * a port number, mode and output source. IOPortConfigurationSettingsArray wraps an internal
 * settings array and keeps a public list sized to it at construction. GetData refreshes that list
 * from the internal entries, while SetData writes public entries back by casting their fields to
 * the internal mode, source and byte types. PropertyList flattens every internal entry into
 * name/value pairs keyed by a one-based suffix.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using IOPortConfigSettingsInternal = Thorlabs.MotionControl.PrivateInternal.Settings.IOPortConfigSettings;
using IOPortConfigSettingsDataInternal = Thorlabs.MotionControl.PrivateInternal.Settings.IOPortConfigSettingsData;
using Thorlabs.MotionControl.DeviceManagerCLI.IOConfig;
using PortModeTypes = Thorlabs.MotionControl.DeviceManagerCLI.IOConfig.PortModeTypes;
using OutputSourceTypes = Thorlabs.MotionControl.DeviceManagerCLI.IOConfig.OutputSourceTypes;


namespace Thorlabs.MotionControl.DeviceManagerCLI.Settings
{
    /// <summary>
    /// Mutable holder for one port's settings; the public fields and the properties read and write
    /// the same storage, and SetDataItem reads the fields directly.
    /// </summary>
    public class IOPortConfigurationSet
    {
        #region Public Fields

        public int _portNumber;

        public PortModeTypes _portMode;

        public OutputSourceTypes _source;

        #endregion

        public IOPortConfigurationSet(int portNumber, PortModeTypes portMode, OutputSourceTypes source)
        {
            this._portNumber = portNumber;
            this._portMode = portMode;
            this._source = source;
        }

        /// <summary>
        /// Leaves the port number at zero and both enums at their default values; these
        /// placeholders stay in place until GetData replaces them.
        /// </summary>
        public IOPortConfigurationSet() { }

        #region Properties

        public int PortNumber
        {
            get
            {
                return _portNumber;
            }
            set
            {
                _portNumber = value;
            }
        }

        public PortModeTypes PortMode
        {
            get
            {
                return _portMode;
            }
            set
            {
                _portMode = value;
            }
        }

        public OutputSourceTypes Source
        {
            get
            {
                return _source;
            }
            set
            {
                _source = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// Settings section registered as usable with either settings source; the length of its public
    /// list is fixed by the internal array's Count when it is constructed.
    /// </summary>
    public class IOPortConfigurationSettingsArray : DeviceSettingsSectionBase
    {
        private IList<IOPortConfigurationSet> _publicData;
        private IOPortConfigSettingsArray _internal;

        public IOPortConfigurationSettingsArray(IOPortConfigSettingsArray settings)
            : base(SettingsUseType.UseEitherSettings)
        {
            _internal = settings;
            _publicData = new List<IOPortConfigurationSet>();

            // Adds one placeholder per internal entry, so the later loops bounded by
            // _publicData.Count match the internal array's size.
            for (int i = 0; i < _internal.Count; i++)
            {
                _publicData.Add(new IOPortConfigurationSet());
            }
        }

        public override Dictionary<string, object> PropertyList()
        {
            Dictionary<string, object> propertyList = new Dictionary<string, object>();

            for (int deviceChannelNumber = 0; deviceChannelNumber < _internal.Count; deviceChannelNumber++)
            {
                var portSettings = _internal.GetData(deviceChannelNumber);
                // The suffix is one-based: internal entry 0 yields keys such as "Index [1]" and
                // "Mode [1]", so keys stay unique across entries and Dictionary.Add does not
                // throw.
                string sectionNameTrailer = String.Format("[{0}]", deviceChannelNumber + 1);

                String propertyName = "Index " + sectionNameTrailer;
                // Each value is boxed as ValueType, so numeric and enum fields can share one
                // variable.
                ValueType propertyValue = portSettings.Index;
                propertyList.Add(propertyName, propertyValue);

                propertyName = "Mode " + sectionNameTrailer;
                propertyValue = portSettings.Mode;
                propertyList.Add(propertyName, propertyValue);

                propertyName = "PortNo " + sectionNameTrailer;
                propertyValue = portSettings.PortNo;
                propertyList.Add(propertyName, propertyValue);

                propertyName = "Source " + sectionNameTrailer;
                propertyValue = portSettings.Source;
                propertyList.Add(propertyName, propertyValue);
        
            }
            return propertyList;
        }

        private IOPortConfigurationSet GetDataItem(int index)
        {
            IOPortConfigSettingsDataInternal internalPortSettings = _internal.GetData(index);
            // Builds a fresh entry from the internal PortNo, Mode and Source; the internal Index
            // is not copied.
            return new IOPortConfigurationSet((int)internalPortSettings.PortNo, (PortModeTypes)internalPortSettings.Mode, (OutputSourceTypes)internalPortSettings.Source);
        }

        private void SetDataItem(IOPortConfigurationSet ioPortConfigSet)
        {
            // The internal entry is looked up by the set's port number rather than by a list
            // position, and both Index and PortNo receive that number; the byte casts keep only
            // its low 8 bits, so 260 is stored as 4.
            var portSettings = _internal.GetData(ioPortConfigSet._portNumber);
            portSettings.Index = (byte)ioPortConfigSet._portNumber;
            portSettings.Mode = (MOD_IOPortMode)ioPortConfigSet._portMode;
            portSettings.Source = (MOD_IOPortSource)ioPortConfigSet._source;
            portSettings.PortNo = (byte)ioPortConfigSet._portNumber;
        }

        public IList<IOPortConfigurationSet> GetData()
        {
            // Replaces every element with a new snapshot before returning the same list instance,
            // so earlier references see the updated entries after each call.
            for (int i = 0; i < _publicData.Count; ++i)
            {
                _publicData[i] = GetDataItem(i);
            }
            return _publicData;
        }

        public void SetData(IOPortConfigurationSet data, int index)
        {
            // A negative or too-large index makes the call do nothing; the internal entry that is
            // written is chosen by the port number in data.
            if (_publicData.Count > index)
            {
                SetDataItem(data);
            }
        }

        public void SetData(IList<IOPortConfigurationSet> data)
        {
            // Walks at most the public count: extra elements of data are skipped, and a shorter
            // data list leaves the remaining entries untouched.
            for (int i = 0; i < _publicData.Count; ++i)
            {
                if (data.Count > i)
                {
                    SetDataItem(data[i]);
                }
            }
        }
    }
}
