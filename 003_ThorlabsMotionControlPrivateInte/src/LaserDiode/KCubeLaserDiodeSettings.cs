using Thorlabs.MotionControl.PrivateInternal.Settings;
using System;

using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.LaserDiode
{
    /// <summary>
    /// The KCubeLaserDiodeSettings is a container for all the Device settings used by all DLLs for KCubeLaserDiodes
    /// </summary>
    public class KCubeLaserDiodeSettings : DeviceSettings
    {
        /// <summary>
        /// Builds a fresh set with one section per laser-diode area, each holding its own defaults.
        /// The section IDs registered here must match the IDs the accessors below look up, or those
        /// accessors return null.
        /// </summary>
        protected internal KCubeLaserDiodeSettings(DeviceSettingsDetails settingsState)
            : base(settingsState)
        {
            // Every section added here should also appear in the read, write, override and merge
            // lists below, or it is never persisted or merged.
            AddSettings(DeviceSettingsSectionIDs.LaserControlSettings, new ControlSettings());
            AddSettings(DeviceSettingsSectionIDs.LaserInputSourceSettings, new InputSourceSettings());
            // The MMI section is registered under LaserMMISettings here, while MMISettings itself
            // passes KCubeMMI to its base constructor. Lookups in this class always go through
            // LaserMMISettings.
            AddSettings(DeviceSettingsSectionIDs.LaserMMISettings, new MMISettings());
            AddSettings(DeviceSettingsSectionIDs.LaserTrigIOSettings, new TriggerConfigSettings());
            AddSettings(DeviceSettingsSectionIDs.LaserPowerFactorSettings, new PowerCalibFactorSettings());
            AddSettings(DeviceSettingsSectionIDs.LaserPolaritySettings, new LaserPolaritySettings());
            AddSettings(DeviceSettingsSectionIDs.LaserRampUpSettings, new LaserRampUpSettings());
            AddSettings(DeviceSettingsSectionIDs.LaserDisplayModeSetting, new DisplayModeSettings());
        }

        /// <summary>
        /// Copy constructor used by Clone. The base class copies the sections from source, so no
        /// AddSettings calls are made here.
        /// </summary>
        protected internal KCubeLaserDiodeSettings(DeviceSettingsDetails settingsState, KCubeLaserDiodeSettings source)
            : base(source, settingsState)
        {
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="KCubeLaserDiodeSettings"/> class.
        /// </summary>
        ~KCubeLaserDiodeSettings()
        {
        }

        /// <summary>
        /// Registers a function to call to construct new device settings.
        /// </summary>
        /// <param name="deviceTypeId">The device type to use with this settings DLL.</param>
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            // Registers ConstructDeviceSettings for the given device type, so the manager can
            // build this class for that device.
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        /// <summary>
        /// Constructs new @see KCubeLaserDiodeSettings
        /// </summary>
        /// <param name="settingsState">State of the settings.</param>
        /// <returns>new KCubeLaserDiodeSettings</returns>
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new KCubeLaserDiodeSettings(settingsState);
        }

        /// <summary>
        /// Make a copy of this settings class with its real type.
        /// </summary>
        /// <returns>A copy of this settings class.</returns>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new KCubeLaserDiodeSettings(settingsState, this);
        }

        /// <summary>
        /// Reads a settings file. Called when not using over ride settings.
        /// </summary>
        /// <param name="xmlElement">A specific version of the XmlNode container.</param>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            // Any exception from a section is logged and swallowed. Sections after the failing one
            // are not read and keep their current values.
            try
            {
                // Sections are read in a fixed order. A throw part-way leaves the earlier sections
                // updated and the later ones unchanged.
                InputSource().ReadSettings(xmlElement);
                Control().ReadSettings(xmlElement);
                MMI().ReadSettings(xmlElement);
                TriggerIO().ReadSettings(xmlElement);
                LaserPolarity().ReadSettings(xmlElement);
                LaserRampUp().ReadSettings(xmlElement);
                PowerCalib().ReadSettings(xmlElement);
                DisplayMode().ReadSettings(xmlElement);
            }
            catch (Exception e)
            {
                // Event group 1073 is shared with the T-Cube read path.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", e);
            }
        }

        /// <summary>
        /// Writes a settings file. Called when not using over ride settings.
        /// </summary>
        /// <param name="xmlElement">A specific version of the XmlNode container.</param>
        internal override void WriteSettings(XmlElement xmlElement)
        {
            // As with reading, a throw stops the remaining sections from being written, and the
            // error is only logged.
            try
            {
                InputSource().WriteSettings(xmlElement);
                Control().WriteSettings(xmlElement);
                MMI().WriteSettings(xmlElement);
                TriggerIO().WriteSettings(xmlElement);
                LaserPolarity().WriteSettings(xmlElement);
                LaserRampUp().WriteSettings(xmlElement);
                PowerCalib().WriteSettings(xmlElement);
                DisplayMode().WriteSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e);
            }
        }

        /// <summary>
        /// Reads an override settings file.  Called when using over ride settings.
        /// </summary>
        /// <param name="xmlElement">A specific version of the XmlNode container.</param>
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                // Each section reads its own override form. The order matches ReadSettings.
                InputSource().ReadOverrideSettings(xmlElement);
                Control().ReadOverrideSettings(xmlElement);
                MMI().ReadOverrideSettings(xmlElement);
                TriggerIO().ReadOverrideSettings(xmlElement);
                LaserPolarity().ReadOverrideSettings(xmlElement);
                LaserRampUp().ReadOverrideSettings(xmlElement);
                PowerCalib().ReadOverrideSettings(xmlElement);
                DisplayMode().ReadOverrideSettings(xmlElement);
            }
            catch (Exception e)
            {
                // Uses event group 1075 but the same "ReadSettings failed" text as ReadSettings,
                // so the group ID is what tells the two failures apart.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadSettings failed: ", e);
            }
        }

        /// <summary>
        /// Writes an override version of a  settings file.  The override version includes only settings which are different than the defaultSettings.
        /// </summary>
        /// <param name="xmlElement">A specific version of the XmlNode container.</param>
        /// <param name="defaultSettings">The default settings.</param>
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                // The version is reset before the type check, so it is zeroed even when the early
                // return below writes nothing.
                InternalVersion = 0;    // reset version when writing override settings.

                // The defaults must be the same concrete type; otherwise nothing is written and no
                // error is logged.
                KCubeLaserDiodeSettings kCubeLaserDiodeSettings = defaultSettings as KCubeLaserDiodeSettings;
                if (kCubeLaserDiodeSettings == null)
                    return;

                // Each section is compared with its counterpart in the defaults, so only differing
                // values are written.
                InputSource().WriteOverrideSettings(xmlElement, kCubeLaserDiodeSettings.InputSource());
                Control().WriteOverrideSettings(xmlElement, kCubeLaserDiodeSettings.Control());
                MMI().WriteOverrideSettings(xmlElement, kCubeLaserDiodeSettings.MMI());
                TriggerIO().WriteOverrideSettings(xmlElement, kCubeLaserDiodeSettings.TriggerIO());
                LaserPolarity().WriteOverrideSettings(xmlElement, kCubeLaserDiodeSettings.LaserPolarity());
                LaserRampUp().WriteOverrideSettings(xmlElement, kCubeLaserDiodeSettings.LaserRampUp());
                PowerCalib().WriteOverrideSettings(xmlElement, kCubeLaserDiodeSettings.PowerCalib());
                DisplayMode().WriteOverrideSettings(xmlElement, kCubeLaserDiodeSettings.DisplayMode());
            }
            catch (Exception e)
            {
                // This shares event group 1074 and its message with WriteSettings, so the two
                // failures appear identical in the log.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e);
            }
        }

        /// <summary>
        /// Merge the settings with another DeviceSetting
        /// </summary>
        /// <param name="deviceSettings">The settings to merge.</param>
        /// <param name="mergeOption">
        /// One of :
        /// DefaultDeviceSettingsUse, UseOnlyDeviceSettings, UseOnlySoftwareSettings,
        /// UseWhicheverSettingsAreProvided, UseWhicheverSettingsAreProvidedFavorSoftware, MergeDeviceSettingsWithSoftwareSettings
        /// MergeSoftwareSettingsWithDeviceSettings
        /// </param>
        /// <param name="mergeMode">One of : MergeLoadedSettings, MergeDefaultSettings, MergeAllSettings.</param>
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            // The mergeMode argument is ignored. Every section is always merged with
            // MergeLoadedSettings, whatever the caller passes.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserInputSourceSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserControlSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserMMISettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserTrigIOSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserDisplayModeSetting, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserPolaritySettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserRampUpSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings); 
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserPowerFactorSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings); 
        }

        /// <summary>
        /// Retrieves the control settings.
        /// </summary>
        /// <returns>ControlSettings.</returns>
        public ControlSettings Control()
        {
             // Returns null if the section is missing or registered with a different type, because
             // of the as cast.
             return GetSettings(DeviceSettingsSectionIDs.LaserControlSettings) as ControlSettings;
        }

        /// <summary>
        /// Gets the Display Mode settings section.
        /// </summary>
        /// <returns>DisplayModeSettings.</returns>
        public DisplayModeSettings DisplayMode()
        {
            return GetSettings(DeviceSettingsSectionIDs.LaserDisplayModeSetting) as DisplayModeSettings;
        }

        /// <summary>
        /// Gets the input source settings section.
        /// </summary>
        /// <returns>InputSourceSettings.</returns>
        public InputSourceSettings InputSource()
        {
            return GetSettings(DeviceSettingsSectionIDs.LaserInputSourceSettings) as InputSourceSettings;
        }

        /// <summary>
        /// Gets the laser polarity settings section.
        /// </summary>
        /// <returns>LaserPolaritySettings.</returns>
        public LaserPolaritySettings LaserPolarity()
        {
            return GetSettings(DeviceSettingsSectionIDs.LaserPolaritySettings) as LaserPolaritySettings;
        }

        /// <summary>
        /// Gets the laser ramp up settings section.
        /// </summary>
        /// <returns>LaserRampUpSettings.</returns>
        public LaserRampUpSettings LaserRampUp()
        {
            return GetSettings(DeviceSettingsSectionIDs.LaserRampUpSettings) as LaserRampUpSettings;
        }

        /// <summary>
        /// Gets the power calib factor settings section.
        /// </summary>
        /// <returns>PowerCalibFactorSettings.</returns>
        public PowerCalibFactorSettings PowerCalib()
        {
            return GetSettings(DeviceSettingsSectionIDs.LaserPowerFactorSettings) as PowerCalibFactorSettings;
        }

        /// <summary>
        /// Retrieves the MMI settings section.
        /// </summary>
        /// <returns>MMISettings</returns>
        public MMISettings MMI()
        {
            // Looks up LaserMMISettings, which is the key this section was added under in the
            // constructor, not the KCubeMMI ID that MMISettings gives its base.
            return GetSettings(DeviceSettingsSectionIDs.LaserMMISettings) as MMISettings;
        }

        /// <summary>
        /// Retrieves the TriggerIO settings section.
        /// </summary>
        /// <returns>TriggerConfigSettings</returns>
        public TriggerConfigSettings TriggerIO()
        {
            return GetSettings(DeviceSettingsSectionIDs.LaserTrigIOSettings) as TriggerConfigSettings;
        }
    }
}
