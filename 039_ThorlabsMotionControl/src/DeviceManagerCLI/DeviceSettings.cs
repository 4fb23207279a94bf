/*
 * Wraps device settings that come either from an internal settings object supplied through
 * Initialize or from a native pointer and name passed to the unsafe constructor. Most members
 * forward to the internal object and need Initialize to have run. Name, IsSettingsValid and
 * FullPropertyList also handle an instance with no internal object. DeviceSettingsFactory declares
 * two ways to produce settings: from a configuration, or from a device name, serial number and
 * type ID.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal; // for *CLI classes


using System.Xml.Schema;
using System.Xml.Serialization;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    /// Wraps the device settingsforthe core classes.
    /// </summary>
    public class DeviceSettings :  IDeviceSettingsBase
    {
        #region Construction

        protected DeviceSettings()
        {
        }

        /// <summary>
        /// Settings held in a native block rather than an internal object: only the name is kept here.
        /// </summary>
        protected unsafe DeviceSettings(System.IntPtr ptr, sbyte* name)
        {
            _nativeSettings = ptr;
            // The string(sbyte*) constructor reads bytes up to the first zero byte and decodes
            // them with the system default encoding.
            _nativeName = new string(name);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the pointer is cleared, so after disposal a native-backed instance reports
            // IsSettingsValid as false.
            _nativeSettings = System.IntPtr.Zero;
        }

        /// <summary>
        /// DeviceConfiguration calls this right after it creates the instance through Activator, in
        /// GetCurrentDeviceSettings and GetDeviceSettings.
        /// </summary>
        internal void Initialize(Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings internalPtr)
        {
            _internal = internalPtr;
        }
        #endregion

        #region Properties

        protected DeviceSettingsDetails SettingsDetails
        {
            get
            {
                // Each read wraps the internal details in a new object.
                return new DeviceSettingsDetails(_internal.DeviceSettingsDetails);
            }
        }

        static public bool ReloadSettings(DeviceSettings settings, string deviceName)
        {
           return DeviceSettingsManager.Instance.ReloadDeviceSettings(settings, deviceName);
        }

        public string DeviceSettingsBaseOn
        {
            get { return _internal.DeviceSettingsDetails.BasedOn; }
        }

        public virtual bool IsCustomSettings
        {
            get { return _internal.DeviceSettingsDetails.Custom; }
        }
        
        public virtual bool IsUploadedSettings
        {
            get { return _internal.DeviceSettingsDetails.UpLoaded; }
        }

        public virtual bool IsValidSettings
        {
            get { return _internal.DeviceSettingsDetails.Valid; }
        }

        public virtual bool IsDefaultSettings
        {
            get { return _internal.DeviceSettingsDetails.Default; }
        }

        public virtual int InternalVersion
        {
            get { return _internal.InternalVersion; }
            set { _internal.InternalVersion = value; }
        }

        public string Name
        {
            // The getter falls back to the native name, but the setter does not, so setting Name
            // on a native-backed instance throws NullReferenceException.
            get { return (_internal == null) ? _nativeName : _internal.DeviceName; }
            set { _internal.DeviceName = value; }
        }

        public bool IsSettingsValid
        {
            // A native-backed instance is valid while its pointer is non-zero, and an
            // internal-backed one is always valid.
            get { return (_internal == null) ? _nativeSettings != System.IntPtr.Zero : true; }
        }

        public void Merge(DeviceSettings deviceSettings, DeviceConfiguration.DeviceSettingsUseOptionType mergeOption, DeviceConfiguration.MergeMode mergeMode)
        {
            // The enums are cast by numeric value, so the public option and mode values must match
            // the internal ones.
            _internal.Merge(deviceSettings._internal, (PrivateInternal.Internal.DeviceSettingsSectionBase.DeviceSettingsUseOptionType)mergeOption, (PrivateInternal.Internal.DeviceSettingsSectionBase.MergeMode)mergeMode);
        }

        public virtual Dictionary<string, object> PropertyList()
        {
            return _internal.PropertyList();
        }

        public virtual List<DeviceSettingsSectionItems> FullPropertyList()
        {
            List<DeviceSettingsSectionItems> sectionList = new List<DeviceSettingsSectionItems>();

            // Without an internal object this returns an empty list instead of throwing. Otherwise
            // the list holds one "General" section marked as file-only.
            if (_internal != null)
            {
                sectionList.Add(new DeviceSettingsSectionItems("General", PropertyList(), DeviceSettingsSectionBase.SettingsUseType.OnlyUseFileSettings));
            }

            return sectionList;
        }
        #endregion

        #region Private Members

        protected Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings _internal;

        private System.IntPtr _nativeSettings;
        private string _nativeName;

        internal Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings Internal
        {
            get { return _internal; }
        }

        #endregion
    }

    public abstract class DeviceSettingsFactory
    {
        public DeviceSettingsFactory()
        {
        }

        public abstract DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration );
        public abstract DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID);
    }


}
