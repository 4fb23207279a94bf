using System;

// Note: the <summary> blocks shown below are parsed for inclusion in the help documentaion

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    /// This class allows changes to be made to application settings.
    /// </summary>
    public class GeneralSettings
    {
        /// <summary>
        /// All instances share the one singleton, so a change made through any wrapper is seen by
        /// every other wrapper.
        /// </summary>
        private PrivateInternal.Settings.GeneralSettings _internal;

        /// <summary>
        /// Constructor
        /// </summary>
        public GeneralSettings()
        {
            _internal = PrivateInternal.Settings.GeneralSettings.Instance;
        }

        public LoggingCatagoryCLI OutputDebugMask
        {
            get { return (LoggingCatagoryCLI)_internal.OutputDebugMask; }
            set { _internal.OutputDebugMask = (PrivateInternal.Settings.LoggingCatagoryCLI)value; }
        }

        public LoggingCatagoryCLI OutputLoggingMask
        {
            get { return (LoggingCatagoryCLI)_internal.OutputLoggingMask; }
            set { _internal.OutputLoggingMask = (PrivateInternal.Settings.LoggingCatagoryCLI)value; }
        }

        /// <summary>
        /// Mask changes stay in memory until this is called.
        /// </summary>
        public virtual void SaveSettings()
        {
            _internal.SaveSettings();
        }
    }

    /// <summary>
    /// This class provides helper functions for IDeviceManager.
    /// </summary>
    public class ManagedHelper
    {
        public ManagedHelper()
        {

        }
    }

    /// <summary>
    /// Base class for a device item.
    /// Used to control static settings for a specific device in device manager.
    /// </summary>
    public class DeviceConfiguration : IDeviceConfiguration
    {
        /// <summary>
        /// The values 1 to 3 are cast into DeviceSettingsSectionBase.SettingsUseType and
        /// SettingsUseOptionType, so renumbering them breaks those enums.
        /// </summary>
        public enum DeviceSettingsUseOptionType
        {
            UseDeviceSettings = 1,      // Use the setttings stored in the device
            UseFileSettings = 2,        // Use the setttings stored locally     

            UseConfiguredSettings = 3,        // Use the configured settings, either from the device or the file    
        }

        /// <summary>
        /// Passed straight through to the internal Merge.
        /// </summary>
        public enum MergeMode
        {
            MergeLoadedSettings = 1,
            MergeModifiedSettings = 2,
        }

        private PrivateInternal.Settings.DeviceConfiguration _internal;

        /// <summary>
        /// Nothing in this class ever assigns this field, so it stays UseConfiguredSettings.
        /// WorkingSettingsLoadOption and ApplicationSettingsLoadOption both use the internal static
        /// instead.
        /// </summary>
        static DeviceSettingsUseOptionType _applicationForceSettingsLoadOption = DeviceSettingsUseOptionType.UseConfiguredSettings;

        /// <summary>
        /// Passing null is rejected here rather than leaving every later property access to fail.
        /// </summary>
        internal DeviceConfiguration(PrivateInternal.Settings.DeviceConfiguration internalPtr)
        {
            if (internalPtr == null) throw new NullReferenceException("Cannot assign DeviceConfiguration with a NULL internal reference");
            _internal = internalPtr;
        }

        /// <summary>
        /// Leaves _internal null for derived classes, so they must assign Internal before touching
        /// any property.
        /// </summary>
        protected DeviceConfiguration()
        {
        }

        /// <summary>
        /// Constructor only, does not save to persistent storage.
        /// Gets the configuration entry for the serial number.
        /// </summary>
        /// <param name="serialNo">The serial number for the device.</param>
        public DeviceConfiguration(string serialNo)
        {
            PrivateInternal.Settings.DeviceConfigurationManager configManager = PrivateInternal.Settings.DeviceConfigurationManager.Instance;
            this._internal = configManager.GetDeviceConfiguration(serialNo);
        }

        /// <summary>
        /// The setter accepts null without any check, unlike the internal constructor.
        /// </summary>
        public PrivateInternal.Settings.DeviceConfiguration Internal
        {
            get { return _internal; }
            set { _internal = value; }
        }
        //
        // Properties returning this class's internal data.
        //

        /// <summary>
        /// Gets or sets the device settings name
        /// </summary>
        public virtual string DeviceSettingsName
        {
            get
            {
                return _internal.DeviceSettingsName;
            }
            set
            {
                // Goes through a method rather than a property setter, so the internal side may do
                // more than a plain assignment.
                _internal.SetDeviceSettingsName(value);
            }
        }

        public virtual string DeviceData
        {
            get
            {
                return _internal.DeviceData;
            }
            set
            {
                _internal.DeviceData = value;
            }
        }

        /// <summary>
        /// Gets a value indicating the alias for the device e.g. MyDevice
        /// </summary>
        public virtual string DeviceAlias
        {
            get
            {
                return _internal.DeviceAlias;
            }
            set
            {
                _internal.DeviceAlias = value;
            }
        }

        /// <summary>
        /// Gets a value indicating the device settings that were used to base the settings file e.g. TST001
        /// </summary>
        public string DeviceSettingsBasedOnName
        {
            get { return _internal.DeviceSettingsBasedOnName; }
        }

        /// <summary>
        /// Gets a value indicating the device settings name with any alias unchanged e.g. Z825B or CR1-Z7
        /// </summary>
        public string DeviceSettingsUnaliasedName
        {
            get { return _internal.DeviceSettingsUnaliasedName; }
        }

        /// <summary>
        /// Gets a value indicating the device settings generic name e.g. DDS220
        /// </summary>
        public string DeviceSettingsGenericName
        {
            get { return _internal.DeviceSettingsGenericName; }
        }

        /// <summary>
        /// Gets a value indicating the device settings part number e.g. DDS
        /// </summary>
        public string DeviceSettingsPartNumber
        {
            get { return _internal.DeviceSettingsPartNumber; }
        }

        /// <summary>
        /// Gets the serial number
        /// </summary>
        /// <returns>Serial Number</returns>
        public virtual string SerialNo
        {
            get
            {
                return _internal.SerialNo;
            }
        }

        /// <summary>
        /// Get the Device Type ID - see EnumManager.
        /// </summary>
        public virtual uint DeviceTypeID
        {
            get
            {
                return _internal.DeviceTypeID;
            }
        }

        /// <summary>
        /// Gets and Sets the Logging catagory mask for the Console
        /// </summary>
        public virtual LoggingCatagoryCLI OutputDebugMask
        {
            get
            {
                return (LoggingCatagoryCLI)_internal.OutputDebugMask;
            }
            set
            {
                _internal.OutputDebugMask = (PrivateInternal.Settings.LoggingCatagoryCLI)value;
            }
        }

        /// <summary>
        /// Gets and Sets the Logging catagory mask for the Logging Destination
        /// </summary>
        public virtual LoggingCatagoryCLI OutputLoggingMask
        {
            get
            {
                return (LoggingCatagoryCLI)_internal.OutputLoggingMask;
            }
            set
            {
                _internal.OutputLoggingMask = (PrivateInternal.Settings.LoggingCatagoryCLI)value;
            }
        }

        /// <summary>
        /// Gets or sets the Load Settings option for the configuration
        /// </summary>
        public virtual DeviceSettingsSectionBase.SettingsUseOptionType LoadSettingsOption
        {
            get
            {
                return (DeviceSettingsSectionBase.SettingsUseOptionType)_internal.LoadSettingsOption;
            }
            set
            {
                _internal.LoadSettingsOption = (PrivateInternal.Settings.SettingsUseOptionType)value;
            }
        }

        /// <summary>
        /// Gets the Load Settings option in effect for the configuration
        /// </summary>
        public virtual DeviceSettingsSectionBase.SettingsUseOptionType WorkingSettingsLoadOption
        {
            get
            {
                switch (ApplicationSettingsLoadOption)
                {
                    case DeviceSettingsUseOptionType.UseDeviceSettings:
                        return DeviceSettingsSectionBase.SettingsUseOptionType.UseDeviceSettings;
                    case DeviceSettingsUseOptionType.UseFileSettings:
                        return DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
                }
                // If the code gets here then  ApplicationSettingsLoadOption == UseConfiguredSettings
                return LoadSettingsOption;
            }
        }

        /// <summary>
        /// Gets or sets the application Load Settings option. 
        /// This overrides the individual device setting.
        /// </summary>
        public static DeviceSettingsUseOptionType ApplicationSettingsLoadOption
        {
            get
            {
                return (DeviceSettingsUseOptionType)PrivateInternal.Settings.DeviceConfiguration.ApplicationSettingsLoadOption;
            }
            set
            {
                PrivateInternal.Settings.DeviceConfiguration.ApplicationSettingsLoadOption = (PrivateInternal.Settings.DeviceConfiguration.DeviceSettingsUseOptionType)value;
            }
        }


        /// <summary>
        /// Gets or sets a value indicating if the collate logging is active.
        /// </summary>
        public virtual bool CollateLogging
        {
            get
            {
                return _internal.CollateLogging;
            }
            set
            {
                _internal.CollateLogging = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the position logging is active.
        /// </summary>
        public virtual bool PositionLogging
        {
            get
            {
                return _internal.PositionLogging;
            }
            set
            {
                _internal.PositionLogging = value;
            }
        }


        /// <summary>
        /// Saves the current configuration settings.
        /// </summary>
        public virtual void SaveConfiguration(bool persist)
        {
            _internal.SaveConfiguration(persist);
        }

        /// <summary>
        /// A null name always saves with saveAsBaseSettings false, whatever the caller passed.
        /// </summary>
        public virtual void SaveDeviceSettings(string deviceSettingsName, bool saveAsBaseSettings)
        {
            if (deviceSettingsName == null)
            {
                _internal.SaveDeviceSettings(null, false);
            }
            else
            {
                _internal.SaveDeviceSettings(deviceSettingsName, saveAsBaseSettings);
            }
        }

        /// <summary>
        /// Verify the DeviceSettingsName exsits and if not create it with default values.
        /// </summary>
        public virtual bool VerifyDeviceSettingsName(bool replace)
        {
            return _internal.VerifyDeviceSettingsName(replace);
        }

        /// <summary>
        /// Creates T through its non-public parameterless constructor, then binds it to the
        /// internal current settings. A T without such a constructor makes Activator throw
        /// MissingMethodException.
        /// </summary>
        public T GetCurrentDeviceSettings<T>() where T : DeviceSettings
        {
            T deviceSettings = (T)Activator.CreateInstance(typeof(T), true);
            deviceSettings.Initialize(_internal.GetCurrentDeviceSettings());
            return deviceSettings;
        }

        /// <summary>
        /// Same as GetCurrentDeviceSettings, but bound to the stored settings rather than the
        /// current ones.
        /// </summary>
        public T GetDeviceSettings<T>() where T : DeviceSettings
        {
            T deviceSettings = (T)Activator.CreateInstance(typeof(T), true);
            deviceSettings.Initialize(_internal.GetDeviceSettings());
            return deviceSettings;
        }

        // Note: This virtual function is in the base class to allow generic DeviceInfo classes
        // to be client created where the DeviceSettings and hence translation tables are
        // not required.
        protected virtual bool UpdateCurrentConfiguration(DeviceSettingsUseOptionType deviceSettingsUseOptionType,
                                                        MergeMode mergeMode)
        {
            return false;
        }

        /// <summary>
        /// Always uses file settings, whatever the configured load option is.
        /// </summary>
        internal bool UpdateCurrentConfiguration(MergeMode mergeMode)
        {
            return UpdateCurrentConfiguration(DeviceSettingsUseOptionType.UseFileSettings, mergeMode);
        }
        public bool UpdateCurrentConfiguration()
        {
            return UpdateCurrentConfiguration(DeviceSettingsUseOptionType.UseFileSettings, MergeMode.MergeLoadedSettings);
        }

        /// <summary>
        /// For any value other than the two handled cases, this falls back to the working option.
        /// If that option is the same unhandled value, the configured settings are used directly,
        /// so the recursion ends after one step.
        /// </summary>
        public bool UpdateCurrentConfiguration(DeviceSettingsSectionBase.SettingsUseOptionType startupSettingsMode)
        {
            switch (startupSettingsMode)
            {
                case DeviceSettingsSectionBase.SettingsUseOptionType.UseDeviceSettings:
                    return UpdateCurrentConfiguration(DeviceSettingsUseOptionType.UseDeviceSettings, MergeMode.MergeLoadedSettings);
                case DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings:
                    return UpdateCurrentConfiguration(DeviceSettingsUseOptionType.UseFileSettings, MergeMode.MergeLoadedSettings);
            }

            DeviceSettingsSectionBase.SettingsUseOptionType workingOption = WorkingSettingsLoadOption;
            if (workingOption == startupSettingsMode)
                return UpdateCurrentConfiguration(DeviceSettingsUseOptionType.UseConfiguredSettings, MergeMode.MergeLoadedSettings);
            return UpdateCurrentConfiguration(workingOption);
        }

        /// <summary>
        /// Splits a serial number such as "83000001-2" into "83000001" and channel 2. A serial
        /// number with no dash gives a single-channel reference. A channel part that is not a
        /// number, or that is beyond the short range, makes short.Parse throw. DeviceTypeID is
        /// truncated to 16 bits.
        /// </summary>
        public virtual DeviceReference GetDeviceReference()
        {
            if (String.IsNullOrEmpty(SerialNo))
                return null;

            char[] charSeparators = new char[] { '-' };
            string[] serialNoParts = SerialNo.Split(charSeparators);
            if (serialNoParts.Length < 2)
                return new DeviceReference((UInt16)DeviceTypeID, serialNoParts[0]);
            else
                return new DeviceReference((UInt16)DeviceTypeID, serialNoParts[0], short.Parse(serialNoParts[1]));
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        internal static bool TestInternal()
        {
            return true;
        }
    }

    /// <summary>
    /// A read-only wrapper; every getter delegates to the internal details object.
    /// </summary>
    public class DeviceSettingsDetails
    {
        internal PrivateInternal.Settings.DeviceSettingsDetails _internal;

        public DeviceSettingsDetails(string name)
        {
            _internal = new PrivateInternal.Settings.DeviceSettingsDetails(name);
        }

        internal DeviceSettingsDetails(PrivateInternal.Settings.DeviceSettingsDetails core)
        {
            _internal = core;
        }

        /// <summary>
        /// Gets a value indicating the generic device name e.g. DDS
        /// </summary>
        public virtual string ActuatorName
        {
            get { return _internal.ActuatorName; }
        }

        /// <summary>
        /// Gets a value indicating the settings name e.g. DDS300
        /// </summary>
        public virtual string SettingsName
        {
            get { return _internal.SettingsName; }
        }

        /// <summary>
        /// Gets a value indicating the settings name this one is based on e.g. DDS220
        /// </summary>
        public virtual string BasedOn
        {
            get { return _internal.BasedOn; }
        }

        /// <summary>
        /// Gets a value indicating the part number e.g. DDS
        /// </summary>
        public virtual string PartNumber
        {
            get { return _internal.PartNumber; }
        }

        /// <summary>
        /// Gets a value indicating if the settings are a custom set
        /// </summary>
        public virtual System.Boolean Custom
        {
            get { return _internal.Custom; }
        }

        /// <summary>
        /// Gets a value indicating if the settings are a default set
        /// </summary>
        public virtual System.Boolean Default
        {
            get { return _internal.Default; }
        }

        /// <summary>
        /// Gets a value indicating if the settings are a legacy set
        /// </summary>
        public virtual System.Boolean Legacy
        {
            get { return _internal.Legacy; }
        }

        /// <summary>
        /// Gets a value indicating if the settings are an uploaded set
        /// </summary>
        public virtual System.Boolean UpLoaded
        {
            get { return _internal.UpLoaded; }
        }

        /// <summary>
        /// Gets a value indicating if the settings are a valid set
        /// </summary>
        public virtual System.Boolean Valid
        {
            get { return _internal.Valid; }
        }

        /// <summary>
        /// Gets the hardware revisions the settings apply to
        /// </summary>
        public virtual string HardwareRevisions
        {
            get { return _internal.HardwareRevisions; }
        }

        /// <summary>
        /// Gets the stage IDs the settings apply to
        /// </summary>
        public virtual string StageIDs
        {
            get { return _internal.StageIDs; }
        }

        /// <summary>
        /// The list text is the actuator name, not the settings name.
        /// </summary>
        public override string ToString()
        {
            return _internal.ActuatorName;
        }
    }
}
