using System;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.NanoTrak;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Logging;

// ReSharper disable once CheckNamespace

// ReSharper disable CommentTypo
namespace Thorlabs.MotionControl.PrivateInternal.NanoTrak
{
    /// <summary>
    /// Class to hold the collection of device settings specific to K Cube NanoTrak;
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings" />
    public class KCubeNanoTrakSettingsCollection : DeviceSettings
    {
        /// <summary>
        /// Initializes a new instance of the KCubeNanoTrakSettingsCollection class.
        /// </summary>
        /// <param name="settingsState">The settings state.</param>
        public KCubeNanoTrakSettingsCollection(DeviceSettingsDetails settingsState)
            : base(settingsState)
        {
            // Each section is registered under its own section ID, and the accessors below look it
            // up by that same ID. An ID that is registered here without an accessor, or looked up
            // without being registered, makes the accessor's "as" cast return null.
            AddSettings(DeviceSettingsSectionIDs.NanoTrakGUISettings, new GUISettings());
            AddSettings(DeviceSettingsSectionIDs.NanoTrakDisplaySettings, new DisplaySettings());
            AddSettings(DeviceSettingsSectionIDs.NanoTrakInputSignalAmplifierSettings, new InputSignalAmplifierSettings());
            // Unlike the base NanoTrak collection, the tracking section here is a
            // KCubeTrackingSettings seeded with the K-cube range enum. Tracking() casts to that
            // type, so storing a plain TrackingSettings here would make Tracking() return null.
            AddSettings(DeviceSettingsSectionIDs.NanoTrakTrackingSettings, new KCubeTrackingSettings(KCubeTrackingSettings.KNA_TIARange.KNA_TIARange1_5nA));

            AddSettings(DeviceSettingsSectionIDs.KCubeMMI, new KCubeMMISettings());
            AddSettings(DeviceSettingsSectionIDs.KCubeTriggerConfig, new KCubeTriggerSettings());

            // This section is stored under the Piezo feedback ID, not a NanoTrak ID.
            // FeedbackLoop() and Merge must use the same ID.
            AddSettings(DeviceSettingsSectionIDs.PiezoFeedbackSettings, new FeedbackLoopSettings());

            AddSettings(DeviceSettingsSectionIDs.NanoTrakIOSettings, new KCubeIOSettings());
        }

        /// <summary>
        /// Initializes a new instance of the KCubeNanoTrakSettingsCollection class.
        /// </summary>
        /// <param name="settingsState">The settings state.</param>
        /// <param name="source">The source.</param>
        public KCubeNanoTrakSettingsCollection(DeviceSettingsDetails settingsState, KCubeNanoTrakSettingsCollection source)
            : base(source, settingsState)
        {
        }

        /// <summary>
        /// Constructs the device settings.
        /// </summary>
        /// <param name="settingsState">State of the settings.</param>
        /// <returns>DeviceSettings.</returns>
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            // This is the factory delegate handed to DeviceSettingsManager. It builds a fresh
            // collection with every section at its default.
            return new KCubeNanoTrakSettingsCollection(settingsState);
        }

        /// <summary>
        /// Registers the device settings factory.
        /// </summary>
        /// <param name="deviceTypeId">The device type identifier.</param>
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            // After registration, the manager builds this collection for the given device type
            // through ConstructDeviceSettings.
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        /// <summary>
        /// Clones the specified settings state.
        /// </summary>
        /// <param name="settingsState">State of the settings.</param>
        /// <returns>DeviceSettings.</returns>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            // This uses the copy constructor, which adds no sections itself. The sections come
            // from the base copy of this instance.
            return new KCubeNanoTrakSettingsCollection(settingsState, this);
        }
        /// <summary>
        /// Reads the settings into the settings object from the given XmlElement.
        /// </summary>
        /// <param name="xmlElement"></param>
        internal override void ReadSettings(System.Xml.XmlElement xmlElement)
        {
            try
            {
                // The base read runs before the sections, so shared state is loaded first. Any
                // exception, from the base or from any section, is caught below, so the sections
                // after the failing one keep their previous values.
                base.ReadSettings(xmlElement);

                GUI().ReadSettings(xmlElement);
                DisplayIntensity().ReadSettings(xmlElement);
                InputSignalAmplifier().ReadSettings(xmlElement);
                Tracking().ReadSettings(xmlElement);
                MMISettings().ReadSettings(xmlElement);
                TriggerConfigSettings().ReadSettings(xmlElement);
                FeedbackLoop().ReadSettings(xmlElement);
                IO().ReadSettings(xmlElement);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed. Callers get no exception, and the object may
                // be only partly read.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", ex);
            }
        }

        /// <summary>
        /// Writes the settings to the given XmlElement to the settings object.
        /// </summary>
        /// <param name="xmlElement"></param>
        internal override void WriteSettings(System.Xml.XmlElement xmlElement)
        {
            try
            {
                // The write uses the same section order as ReadSettings. An exception stops the
                // remaining sections and is only logged.
                base.WriteSettings(xmlElement);

                GUI().WriteSettings(xmlElement);
                DisplayIntensity().WriteSettings(xmlElement);
                InputSignalAmplifier().WriteSettings(xmlElement);
                Tracking().WriteSettings(xmlElement);
                MMISettings().WriteSettings(xmlElement);
                TriggerConfigSettings().WriteSettings(xmlElement);
                FeedbackLoop().WriteSettings(xmlElement);
                IO().WriteSettings(xmlElement);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: ", ex);
            }
        }
        /// <summary>
        /// Reads the override settings into the settings object from the given XmlElement.
        /// This methods is the same as ReadSettings but is used to read the override settings from the settings fileinto the object of type OverrideSettings.
        /// </summary>
        /// <param name="xmlElement"></param>
        internal override void ReadOverrideSettings(System.Xml.XmlElement xmlElement)
        {
            try
            {
                // The read mirrors ReadSettings, but into the override state. Per-section failures
                // are handled in the same way.
                base.ReadOverrideSettings(xmlElement);

                GUI().ReadOverrideSettings(xmlElement);
                DisplayIntensity().ReadOverrideSettings(xmlElement);
                InputSignalAmplifier().ReadOverrideSettings(xmlElement);
                Tracking().ReadOverrideSettings(xmlElement);
                MMISettings().ReadOverrideSettings(xmlElement);
                TriggerConfigSettings().ReadOverrideSettings(xmlElement);
                FeedbackLoop().ReadOverrideSettings(xmlElement);
                IO().ReadOverrideSettings(xmlElement);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadOverrideSettings failed: ", ex);
            }
        }
        /// <summary>
        /// Writes the override settings to the given XmlElement from the settings object.
        /// This methods is the same as WriteSettings but is used when writing the override setting to file from the object of type OverrideSettings.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="defaultSettings"></param>
        internal override void WriteOverrideSettings(System.Xml.XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                // Defaults of any other type, or null, make this method return without writing
                // anything, including the base part. Each section is compared against the matching
                // section of the defaults.
                if(defaultSettings is KCubeNanoTrakSettingsCollection defaults==false) return;

                // The narrowed defaults object is passed to the base, so the base compares against
                // the same collection.
                base.WriteOverrideSettings(xmlElement, defaults);

                GUI().WriteOverrideSettings(xmlElement, defaults.GUI());
                DisplayIntensity().WriteOverrideSettings(xmlElement, defaults.DisplayIntensity());
                InputSignalAmplifier().WriteOverrideSettings(xmlElement, defaults.InputSignalAmplifier());
                Tracking().WriteOverrideSettings(xmlElement, defaults.Tracking());
                MMISettings().WriteOverrideSettings(xmlElement, defaults.MMISettings());
                TriggerConfigSettings().WriteOverrideSettings(xmlElement, defaults.TriggerConfigSettings());
                FeedbackLoop().WriteOverrideSettings(xmlElement, defaults.FeedbackLoop());
                IO().WriteOverrideSettings(xmlElement, defaults.IO());
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteOverrideSettings failed: ", ex);
            }
        }
        /// <summary>
        /// Merges the specified device settings.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        /// <param name="mergeOption">The merge option.</param>
        /// <param name="mergeMode">The merge mode.</param>
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            // Every section is merged with MergeLoadedSettings whatever mergeMode was passed in;
            // only mergeOption is forwarded. The list of IDs must match the constructor, or a
            // section will be skipped during the merge.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.NanoTrakGUISettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.NanoTrakDisplaySettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.NanoTrakInputSignalAmplifierSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.NanoTrakTrackingSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);

            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.KCubeMMI, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.KCubeTriggerConfig, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);

            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PiezoFeedbackSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);

            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.NanoTrakIOSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }

        /// <summary>
        /// Gets the GUI settings.
        /// </summary>
        /// <returns>GUISettings.</returns>
        public GUISettings GUI()
        {
            // The accessors return null if the section is missing or has another type. The callers
            // above dereference the result directly, so a null here throws, and that exception
            // lands in their catch blocks.
            return GetSettings(DeviceSettingsSectionIDs.NanoTrakGUISettings) as GUISettings;
        }

        /// <summary>
        /// Displays the intensity.
        /// </summary>
        /// <returns>DisplayIntensity.</returns>
        public DisplaySettings DisplayIntensity()
        {
            return GetSettings(DeviceSettingsSectionIDs.NanoTrakDisplaySettings) as DisplaySettings;
        }

        /// <summary>
        /// Gets the input signal amplifier.
        /// </summary>
        /// <returns>InputSignalAmplifier.</returns>
        public InputSignalAmplifierSettings InputSignalAmplifier()
        {
            return GetSettings(DeviceSettingsSectionIDs.NanoTrakInputSignalAmplifierSettings) as InputSignalAmplifierSettings;
        }

        /// <summary>
        /// Trackings this instance.
        /// </summary>
        /// <returns>TrackingState.</returns>
        public KCubeTrackingSettings Tracking()
        {
            return GetSettings(DeviceSettingsSectionIDs.NanoTrakTrackingSettings) as KCubeTrackingSettings;
        }

        /// <summary>
        /// NTIOs this instance.
        /// </summary>
        /// <returns>NTIO.</returns>
        public static KCubeIOSettings CreateIOSettings()
        {
            // The Create* helpers return new, unregistered instances; they do not touch this
            // collection's sections.
            return new KCubeIOSettings();
        }

        /// <summary>
        /// NTHVAmplifier
        /// </summary>
        /// <returns></returns>
        public static HVAmplifierSettings CreateHVAmplifierSettings()
        {
            return new HVAmplifierSettings();
        }

        /// <summary>
        /// NTControl Mode
        /// </summary>
        /// <returns></returns>
        public static ControlModeSettings CreateControlModeSettings()
        {
            return new ControlModeSettings();
        }

        /// <summary>
        /// NTFeedbackLoop
        /// </summary>
        /// <returns></returns>
        public FeedbackLoopSettings FeedbackLoop()
        {
            // The feedback section is looked up under the Piezo feedback ID, matching the
            // constructor.
            return GetSettings(DeviceSettingsSectionIDs.PiezoFeedbackSettings) as FeedbackLoopSettings;
        }
        /// <summary>
        /// KCubeMMI_Settings
        /// </summary>
        /// <returns></returns>
        public KCubeMMISettings MMISettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.KCubeMMI) as KCubeMMISettings;
        }

        /// <summary>
        /// NTKCubeTriggerSettings
        /// </summary>
        /// <returns></returns>
        public KCubeTriggerSettings TriggerConfigSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.KCubeTriggerConfig) as KCubeTriggerSettings;
        }

        /// <summary>
        /// NT_IO
        /// </summary>
        /// <returns></returns>
        public KCubeIOSettings IO()
        {
            return GetSettings(DeviceSettingsSectionIDs.NanoTrakIOSettings) as KCubeIOSettings;
        }
    }
}
