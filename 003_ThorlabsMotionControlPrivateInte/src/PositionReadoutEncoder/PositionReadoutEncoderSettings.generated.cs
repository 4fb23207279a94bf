using System;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using System.Xml;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.PositionReadoutEncoder
{
    // ReSharper disable once InconsistentNaming
    public class PositionReadoutEncoderSettings : DeviceSettings
    {
        // Used by DeviceSettingsManager
        protected internal PositionReadoutEncoderSettings(DeviceSettingsDetails settingsState) :
            base (settingsState)
        {
            // register all standard settings
            AddSettings(DeviceSettingsSectionIDs.PositionReadoutEncoderDisplaySettings, new DisplaySettings());
        }

        // Clone 
        protected internal PositionReadoutEncoderSettings(DeviceSettingsDetails settingsState, PositionReadoutEncoderSettings source):
            base(source, settingsState)
        {
        }

        // Finaliser for testing
        ~PositionReadoutEncoderSettings()
        {
        }
        // Have to register settings factory in a custom action for correct UAC permissions;
        // Problem is .NET readonly field will be initialised on first reference to derived class in any way, causing issues.
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }
        // Have to return a type DeviceSettings, because Func<Type> should match and can't inherit.
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            // keep the lifetime of the DeviceSettingsDetails the same as the device instance;
            // can then add MONITOR to log the lifetimes of the device instance.
            return new PositionReadoutEncoderSettings(settingsState);
        }
        /// <summary>
        /// The clone gets the caller's settings state but copies the sections from this instance.
        /// </summary>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new PositionReadoutEncoderSettings(settingsState, this);
        }
        /// <summary>
        /// Any exception is logged and swallowed, so a bad file leaves the display section partly
        /// or wholly at its previous values instead of failing the load.
        /// </summary>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                DisplayParams().ReadSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", e);
            }
        }
        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                DisplayParams().WriteSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e);
            }
        }
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                DisplayParams().ReadOverrideSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadSettings failed: ", e);
            }
        }
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                // The version is cleared before the type check, so it is reset even when no
                // override is written.
                InternalVersion = 0;
            
                // Overrides can only be computed against defaults of the same device type; any
                // other type writes nothing.
                PositionReadoutEncoderSettings instanceDefaults = defaultSettings as PositionReadoutEncoderSettings;
                if (instanceDefaults == null)
                {
                    return;
                }
                DisplayParams().WriteOverrideSettings(xmlElement,instanceDefaults.DisplayParams());
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e);
            }
        }
        /// <summary>
        /// mergeMode is not passed on: the display section is always merged with
        /// MergeLoadedSettings.
        /// </summary>
        public override void Merge(DeviceSettings deviceSettings,DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            MergeSettings(deviceSettings,mergeOption,DeviceSettingsSectionIDs.PositionReadoutEncoderDisplaySettings,DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }
        
        // settings via property
        public DisplaySettings DisplayParams()
        {
            // Returns null if the display section was never registered, which only the factory
            // constructor does; every read and write path above then throws into its catch and
            // logs.
            return GetSettings(DeviceSettingsSectionIDs.PositionReadoutEncoderDisplaySettings) as DisplaySettings;
        }
    }
}
