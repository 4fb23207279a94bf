using System;

using System.Xml;
using System.Linq;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{ 
    /* + Implemented Settings + 
        Brushless Current Loop Settings
        Brushless Electric Output Settings
        Brushless Position Loop Settings
        Brushless Track Settle Settings
        StageAxis/KCube Drive Settings
        Velocity Profile
     */
     /// <summary> Stores all the settings needed for operating the K-Cube Brushless DC Motor controller.</summary> 
    public class KCubeBrushlessMotorSettingsCollection : KinesisMotorDeviceSettingsCollection
    {       
        /// <summary> Constructs the settings collection for this device.</summary>       
        /// <param name="settingsState">Structure that contains the information required to create a settings manager.</param>
        /// <remarks> This constructor is used when creating the settings manager and subsequent device.</remarks>
        public KCubeBrushlessMotorSettingsCollection(DeviceSettingsDetails settingsState)
            : base(settingsState, new StageAxisSettings(), true)
        {
            // Each section is registered under its own section ID, and the typed helper accessors
            // below look it up by that same ID, so an ID used here and in an accessor must match
            // or the accessor returns null.
            AddSettings(DeviceSettingsSectionIDs.BrushlessCurrentLoopSettings, new BrushlessCurrentLoopSettings());
            AddSettings(DeviceSettingsSectionIDs.BrushlessElectricOutputSettings, new BrushlessElectricOutputSettings());
            AddSettings(DeviceSettingsSectionIDs.BrushlessPositionLoopSettings, new BrushlessPositionLoopSettings());
            AddSettings(DeviceSettingsSectionIDs.BrushlessTrackSettleSettings, new BrushlessTrackSettleSettings());
            // The stage-axis section is not added here; the base constructor receives the
            // StageAxisSettings instance and StageAxis() finds it under the PhysicalSettings ID.
            AddSettings(DeviceSettingsSectionIDs.VelocityProfileSettings, new VelocityProfileSettings()); 
        }
        /// <summary> Constructs the settings collection for this device from another settings collection.</summary>       
        /// <param name="settingsState">Structure that contains the information required to create a settings manager.</param>
        /// <remarks> This constructor is called by the Clone method.</remarks>
        public KCubeBrushlessMotorSettingsCollection(DeviceSettingsDetails settingsState, KCubeBrushlessMotorSettingsCollection source)
            : base(settingsState, source)
        {
        }
        /// <summary> Destructor </summary>
		~KCubeBrushlessMotorSettingsCollection()
		{
		}
        /// <summary> Registers the device settings factory. This is used to construct a settings instance with the correct settings plugins.</summary>       
        /// <param name="deviceTypeId"> device type id to be registered.</param>
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            // The factory delegate is keyed by device type ID, so registering this collection for
            // a type ID makes new settings for that type come from ConstructDeviceSettings.
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }
        /// <summary> Contructs the settings instance with the correct settings plugins.</summary>       
        /// <param name="settingsState">Structure that contains the information required to create a settings manager.</param>
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            // Builds a collection holding the default values of every section; the values read
            // from XML are applied later through ReadSettings.
            return new KCubeBrushlessMotorSettingsCollection(settingsState);
        }
        /// <summary> Clones the settings instance.</summary>       
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            // Uses the copy constructor, which adds no sections of its own, so the sections of the
            // clone come from the source through the base constructor.
            return new KCubeBrushlessMotorSettingsCollection(settingsState, this);
        }
        /// <summary> Read the settings for the device.</summary>       
        /// <remarks> This method is called by other factory methods and not directly for operating the device.</remarks>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                // The base sections are read first, and each device section then reads its own
                // child element from the same XML element.
                base.ReadSettings(xmlElement);
                BrushlessCurrentLoop().ReadSettings(xmlElement);
                BrushlessElectricOutput().ReadSettings(xmlElement);
                BrushlessPositionLoop().ReadSettings(xmlElement);
                BrushlessTrackSettle().ReadSettings(xmlElement);
                StageAxis().ReadSettings(xmlElement);
                VelocityProfile().ReadSettings(xmlElement);
                // Drive-array velocities are checked only after the stage-axis and
                // velocity-profile sections have been read, so the check sees the loaded values
                // and not the defaults.
                ValidateDriveArrayVelocities();
            }
            catch (System.Exception ex)
            {     
                // Any failure is logged and not rethrown, so the sections read before the error
                // keep their loaded values and the rest keep what they held.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", ex);
            }
        }

        /// <summary> Write the settings for the device.</summary>       
        /// <remarks> This method is called by other factory methods and not directly for operating the device.</remarks>
        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                // Sections are written in the same order they are read.
                base.WriteSettings(xmlElement);
                BrushlessCurrentLoop().WriteSettings(xmlElement);
                BrushlessElectricOutput().WriteSettings(xmlElement);
                BrushlessPositionLoop().WriteSettings(xmlElement);
                BrushlessTrackSettle().WriteSettings(xmlElement);
                StageAxis().WriteSettings(xmlElement);
                VelocityProfile().WriteSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                // A write failure is only logged, so the XML element may hold part of the settings
                // when this returns.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: ", ex);
            }
        }

        /// <summary> Read the override settings for the device.</summary>       
        /// <param name="xmlElement">Xml Settings element.</param>       
        /// <remarks> This method writes the various settings incorporated in the plugin.</remarks>
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadOverrideSettings(xmlElement);
                // Only the velocity profile takes part in overrides here; the brushless loop,
                // output and track-settle sections are never read from override XML.
                VelocityProfile().ReadOverrideSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadOverrideSettings failed: ", ex);
            }
        }

        /// <summary> Write the override settings for the device.</summary>       
        /// <param name="xmlElement">Xml Settings element.</param>       
        /// <param name="defaultSettings">Default Settings.</param>       
        /// <remarks> This method writes the various settings incorporated in the plugin.</remarks>
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                KCubeBrushlessMotorSettingsCollection motorSettings = defaultSettings as KCubeBrushlessMotorSettingsCollection;
                // Defaults of another collection type give no matching sections to compare
                // against, so nothing is written, not even the base overrides.
                if (motorSettings == null)
                {
                    return;
                }

                base.WriteOverrideSettings(xmlElement, defaultSettings);
                // The override is written against the velocity profile in the default collection,
                // so only values that differ from those defaults need to appear.
                VelocityProfile().WriteOverrideSettings(xmlElement, motorSettings.VelocityProfile());
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteOverrideSettings failed: ", ex);
            }
        }
        /// <summary> Merges the XAML file settings with XML file settings ready to push onto the controller.</summary>
        /// <param name="deviceSettings">all device settings.</param>
        /// <param name="mergeOption">Policy to be applied when determining what setting to use when there is a conflict</param>
        /// <param name="mergeMode">control what settings are merged</param>
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            // The base merge runs first, and the sections merged after it apply the same
            // mergeOption.
            base.Merge(deviceSettings, mergeOption, mergeMode);
            // The physical and velocity-profile sections always merge in MergeLoadedSettings mode,
            // whatever mergeMode the caller passes; only the brushless sections follow mergeMode.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PhysicalSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.BrushlessCurrentLoopSettings, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.BrushlessElectricOutputSettings, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.BrushlessPositionLoopSettings, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.BrushlessTrackSettleSettings, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.VelocityProfileSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }
        /// <summary> Helper method to get the BrushlessCurrentLoopSettings using related setting ID.</summary>
        public BrushlessCurrentLoopSettings BrushlessCurrentLoop()             { return GetSettings(DeviceSettingsSectionIDs.BrushlessCurrentLoopSettings) as BrushlessCurrentLoopSettings; }
        /// <summary> Helper method to get the BrushlessElectroOutputSettings using related setting ID.</summary>
        public BrushlessElectricOutputSettings BrushlessElectricOutput()       { return GetSettings(DeviceSettingsSectionIDs.BrushlessElectricOutputSettings) as BrushlessElectricOutputSettings; }
        /// <summary> Helper method to get the BrushlessPositionLoopSettings using related setting ID.</summary>
        public BrushlessPositionLoopSettings BrushlessPositionLoop()           { return GetSettings(DeviceSettingsSectionIDs.BrushlessPositionLoopSettings) as BrushlessPositionLoopSettings; }
        /// <summary> Helper method to get the BrushlessTrackSettleSettings using related setting ID.</summary>
        public BrushlessTrackSettleSettings BrushlessTrackSettle()             { return GetSettings(DeviceSettingsSectionIDs.BrushlessTrackSettleSettings) as BrushlessTrackSettleSettings; }
        /// <summary> Helper method to get the StageAxisSettings using related setting ID.</summary>
        public StageAxisSettings StageAxis()                                   { return GetSettings(DeviceSettingsSectionIDs.PhysicalSettings) as StageAxisSettings; }        
        /// <summary> Helper method to get the VelocityProfileSettings using related setting ID.</summary>
        public VelocityProfileSettings VelocityProfile()                      { return GetSettings(DeviceSettingsSectionIDs.VelocityProfileSettings) as VelocityProfileSettings; }
    }
}
