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
    /// Class to hold the collection of device settings specific to Nanotrak devices;
    /// </summary>
    /// <seealso cref="Settings.DeviceSettings" />
    public abstract class NanoTrakDeviceSettingsCollection : DeviceSettings
    {
        /// <summary>
        /// Initializes a new instance of the NanoTrakDeviceSettingsCollection class.
        /// </summary>
        /// <param name="settingsState">The settings state.</param>
        /// <param name="firstElement"></param>
        protected internal NanoTrakDeviceSettingsCollection(DeviceSettingsDetails settingsState, TrackingSettings.NT_TIARange firstElement)
            : base(settingsState)
        {
            // These are the four sections shared by NanoTrak devices. Subclasses add theirs after
            // this base constructor has run.
            AddSettings(DeviceSettingsSectionIDs.NanoTrakGUISettings, new GUISettings());
            AddSettings(DeviceSettingsSectionIDs.NanoTrakDisplaySettings, new DisplaySettings());
            AddSettings(DeviceSettingsSectionIDs.NanoTrakInputSignalAmplifierSettings, new InputSignalAmplifierSettings());
            // The tracking section is seeded with the range enum supplied by the subclass. The
            // T-cube passes NT_TIARange.
            AddSettings(DeviceSettingsSectionIDs.NanoTrakTrackingSettings, new TrackingSettings(firstElement));
        }

        /// <summary>
        /// Initializes a new instance of the NanoTrakDeviceSettingsCollection class.
        /// </summary>
        /// <param name="settingsState">The settings state.</param>
        /// <param name="source">The source.</param>
        protected internal NanoTrakDeviceSettingsCollection(DeviceSettingsDetails settingsState, NanoTrakDeviceSettingsCollection source)
            : base(source, settingsState)
        {
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~NanoTrakDeviceSettingsCollection()
        {
        }

        /// <summary>
        /// Reads the settings into the settings object from the given XmlElement.
        /// </summary>
        /// <param name="xmlElement"></param>
        internal override void ReadSettings(System.Xml.XmlElement xmlElement)
        {
            try
            {
                // InternalVersion is reset to 0 before every read and write in this class, so each
                // pass starts from version 0 however the previous one left it.
                InternalVersion = 0;
                base.ReadSettings(xmlElement);

                GUI().ReadSettings(xmlElement);
                DisplayIntensity().ReadSettings(xmlElement);
                InputSignalAmplifier().ReadSettings(xmlElement);
                Tracking().ReadSettings(xmlElement);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed. The event group differs per method: 1073 for
                // reads, 1074 for writes and 1075 for override reads.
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
                InternalVersion = 0;
                base.WriteSettings(xmlElement);

                GUI().WriteSettings(xmlElement);
                DisplayIntensity().WriteSettings(xmlElement);
                InputSignalAmplifier().WriteSettings(xmlElement);
                Tracking().WriteSettings(xmlElement);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", ex);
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
                InternalVersion = 0;
                base.ReadOverrideSettings(xmlElement);

                GUI().ReadOverrideSettings(xmlElement);
                DisplayIntensity().ReadOverrideSettings(xmlElement);
                InputSignalAmplifier().ReadOverrideSettings(xmlElement);
                Tracking().ReadOverrideSettings(xmlElement);
            }
            catch (Exception ex)
            {
                // The log text says "ReadSettings" although this is the override read; the event
                // group 1075 identifies it.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadSettings failed: ", ex);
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
                InternalVersion = 0;
                // Non-NanoTrak defaults, or null, end the method with nothing written. Unlike the
                // K-cube version, no base override write happens here.
                if(defaultSettings is NanoTrakDeviceSettingsCollection defaults==false) return;

                GUI().WriteOverrideSettings(xmlElement, defaults.GUI());
                DisplayIntensity().WriteOverrideSettings(xmlElement, defaults.DisplayIntensity());
                InputSignalAmplifier().WriteOverrideSettings(xmlElement, defaults.InputSignalAmplifier());
                Tracking().WriteOverrideSettings(xmlElement, defaults.Tracking());
            }
            catch (Exception ex)
            {
                // Override-write failures share group 1074 and the same message with
                // WriteSettings.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", ex);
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
            // All four sections are merged with MergeLoadedSettings, and the mergeMode argument is
            // not used. Subclasses call this first and then merge their extra sections.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.NanoTrakGUISettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.NanoTrakDisplaySettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.NanoTrakInputSignalAmplifierSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.NanoTrakTrackingSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }

        /// <summary>
        /// Gets the GUI settings.
        /// </summary>
        /// <returns>GUISettings.</returns>
        public GUISettings GUI()
        {
            return GetSettings(DeviceSettingsSectionIDs.NanoTrakGUISettings) as GUISettings;
        }

        /// <summary>
        /// NTIntensity
        /// </summary>
        /// <returns>DisplayIntensity.</returns>
        public DisplaySettings DisplayIntensity()
        {
            return GetSettings(DeviceSettingsSectionIDs.NanoTrakDisplaySettings) as DisplaySettings;
        }

        /// <summary>
        /// NTInputSignalAmplifier
        /// </summary>
        /// <returns>InputSignalAmplifier.</returns>
        public InputSignalAmplifierSettings InputSignalAmplifier()
        {
            return GetSettings(DeviceSettingsSectionIDs.NanoTrakInputSignalAmplifierSettings) as InputSignalAmplifierSettings;
        }

        /// <summary>
        /// NTTrackingState
        /// </summary>
        /// <returns>TrackingState.</returns>
        public TrackingSettings Tracking()
        {
            // This returns null for a tracking section that is not a TrackingSettings.
            return GetSettings(DeviceSettingsSectionIDs.NanoTrakTrackingSettings) as TrackingSettings;
        }

        /// <summary>
        /// NTIO
        /// </summary>
        /// <returns>NTIO.</returns>
        public static IOSettings CreateIOSettings()
        {
            return new IOSettings();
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
        /// NTControlMode
        /// </summary>
        /// <returns></returns>
        public static ControlModeSettings CreateControlModeSettings()
        {
            return new ControlModeSettings();
        }
    }


    /// <summary>
    /// Class to hold the collection of device settings specific to T Cube NanoTrak;
    /// </summary>
    /// <seealso cref="NanoTrakDeviceSettingsCollection" />
    public class TCubeNanoTrakSettingsCollection : NanoTrakDeviceSettingsCollection
    {
        /// <summary>
        /// Initializes a new instance of the TCubeNanoTrakSettingsCollection class.
        /// </summary>
        /// <param name="settingsState">The settings state.</param>
        public TCubeNanoTrakSettingsCollection(DeviceSettingsDetails settingsState)
            : base(settingsState, TrackingSettings.NT_TIARange.NT_TIARange1_3nA)
        {
            // The T-cube adds only the IO section on top of the shared base sections. IO() expects
            // it as IOSettings under NanoTrakIOSettings.
            AddSettings(DeviceSettingsSectionIDs.NanoTrakIOSettings, new IOSettings());

        }

        /// <summary>
        /// Initializes a new instance of the TCubeNanoTrakSettingsCollection class.
        /// </summary>
        /// <param name="settingsState">The settings state.</param>
        /// <param name="source">The source.</param>
        public TCubeNanoTrakSettingsCollection(DeviceSettingsDetails settingsState, TCubeNanoTrakSettingsCollection source)
            : base(settingsState, source)
        {
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~TCubeNanoTrakSettingsCollection()
        {
        }
        /// <summary>
        /// Constructs the device settings.
        /// </summary>
        /// <param name="settingsState">State of the settings.</param>
        /// <returns>DeviceSettings.</returns>
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new TCubeNanoTrakSettingsCollection(settingsState);
        }

        /// <summary>
        /// Registers the device settings factory.
        /// </summary>
        /// <param name="deviceTypeId">The device type identifier.</param>
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        /// <summary>
        /// Clones the specified settings state.
        /// </summary>
        /// <param name="settingsState">State of the settings.</param>
        /// <returns>DeviceSettings.</returns>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new TCubeNanoTrakSettingsCollection(settingsState, this);
        }
        /// <summary>
        /// Reads the settings into the settings object from the given XmlElement.
        /// </summary>
        /// <param name="xmlElement"></param>
        internal override void ReadSettings(System.Xml.XmlElement xmlElement)
        {
            try
            {
                // The base read covers the shared sections inside its own try/catch, so a failure
                // there is logged and the IO section is still read.
                base.ReadSettings(xmlElement);

                IO().ReadSettings(xmlElement);
            }
            catch (Exception ex)
            {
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
                base.WriteSettings(xmlElement);

                // The IO section is written after the shared sections. A base failure does not
                // stop it, because the base swallows its own errors.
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
                base.ReadOverrideSettings(xmlElement);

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
                // Defaults that are not a T-cube collection skip both the base and the IO override
                // write.
                if((defaultSettings is TCubeNanoTrakSettingsCollection defaults)==false) return;

                base.WriteOverrideSettings(xmlElement, defaults);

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
            // The base merges the shared sections. The IO section added by this class is merged
            // afterwards.
            base.Merge(deviceSettings, mergeOption, mergeMode);

            // TCube
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.NanoTrakIOSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }

        /// <summary>
        /// NTIOs this instance.
        /// </summary>
        /// <returns>NTIO.</returns>
        public IOSettings IO()
        {
            // This returns null if the section is absent or not an IOSettings. The read and write
            // methods above then throw, and the exception is caught and logged.
            return GetSettings(DeviceSettingsSectionIDs.NanoTrakIOSettings) as IOSettings;
        }
    }
}
