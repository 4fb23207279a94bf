using Thorlabs.MotionControl.PrivateInternal.Settings;
using System;

using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.LaserDiode
{
    /// <summary>
    /// The TCubeLaserDiodeSettings is a container for all the Device settings used by all DLLs for TCubeLaserDiodes
    /// </summary>
    public class TCubeLaserDiodeSettings : DeviceSettings
    {
        /// <summary>
        /// The T-Cube set has a DisplaySettings section for display intensity instead of the K-Cube
        /// MMI section. It has no trigger or ramp-up sections.
        /// </summary>
        protected internal TCubeLaserDiodeSettings(DeviceSettingsDetails settingsState)
            : base(settingsState)
        {
            // Every section added here must also appear in the read, write, override and merge
            // lists, or it will not be stored.
            AddSettings(DeviceSettingsSectionIDs.LaserControlSettings, new ControlSettings());
            AddSettings(DeviceSettingsSectionIDs.LaserDisplaySettings, new DisplaySettings());
            AddSettings(DeviceSettingsSectionIDs.LaserDisplayModeSetting, new DisplayModeSettings());
            AddSettings(DeviceSettingsSectionIDs.LaserInputSourceSettings, new InputSourceSettings());
            AddSettings(DeviceSettingsSectionIDs.LaserPolaritySettings, new LaserPolaritySettings());
            AddSettings(DeviceSettingsSectionIDs.LaserPowerFactorSettings, new PowerCalibFactorSettings());
        }

        /// <summary>
        /// Copy constructor used by Clone. The base class takes the sections from source.
        /// </summary>
        protected internal TCubeLaserDiodeSettings(DeviceSettingsDetails settingsState, TCubeLaserDiodeSettings source)
            : base(source, settingsState)
        {
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="TCubeLaserDiodeSettings"/> class.
        /// </summary>
        ~TCubeLaserDiodeSettings()
        {
        }

        /// <summary>
        /// Registers a function to call to construct new device settings.
        /// </summary>
        /// <param name="deviceTypeId">The device type to use with this settings DLL.</param>
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            // Registers this class's factory for the given device type ID.
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        /// <summary>
        /// Constructs new @see TCubeLaserDiodeSettings
        /// </summary>
        /// <param name="settingsState">State of the settings.</param>
        /// <returns>new TCubeLaserDiodeSettings</returns>
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new TCubeLaserDiodeSettings(settingsState);
        }

        /// <summary>
        /// Make a copy of this settings class with its real type.
        /// </summary>
        /// <returns>A copy of this settings class.</returns>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new TCubeLaserDiodeSettings(settingsState, this);
        }

        /// <summary>
        /// Reads a settings file. Called when not using over ride settings.
        /// </summary>
        /// <param name="xmlElement">A specific version of the XmlNode container.</param>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            // Exceptions are logged, not rethrown. Sections after the one that failed are skipped.
            try
            {
                // The order here differs from the K-Cube read order, but each section reads only
                // its own element.
                Control().ReadSettings(xmlElement);
                DisplayMode().ReadSettings(xmlElement);
                DisplayIntensity().ReadSettings(xmlElement);
                InputSource().ReadSettings(xmlElement);
                LaserPolarity().ReadSettings(xmlElement);
                PowerCalib().ReadSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", e);
            }
        }

        /// <summary>
        /// Writes a settings file. Called when not using over ride settings.
        /// </summary>
        /// <param name="xmlElement">A specific version of the XmlNode container.</param>
        internal override void WriteSettings(XmlElement xmlElement)
        {
            // A failure stops the remaining sections from being written and is only logged.
            try
            {
                Control().WriteSettings(xmlElement);
                DisplayMode().WriteSettings(xmlElement);
                DisplayIntensity().WriteSettings(xmlElement);
                InputSource().WriteSettings(xmlElement);
                LaserPolarity().WriteSettings(xmlElement);
                PowerCalib().WriteSettings(xmlElement);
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
                // Override reads follow the same order as ReadSettings.
                Control().ReadOverrideSettings(xmlElement);
                DisplayMode().ReadOverrideSettings(xmlElement);
                DisplayIntensity().ReadOverrideSettings(xmlElement);
                InputSource().ReadOverrideSettings(xmlElement);
                LaserPolarity().ReadOverrideSettings(xmlElement);
                PowerCalib().ReadOverrideSettings(xmlElement);
            }
            catch (Exception e)
            {
                // Logged under group 1075 with the same text as a normal read failure.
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
                // Zeroed before the type check, so this runs even if the early return writes
                // nothing.
                InternalVersion = 0;    // reset version when writing override settings.

                // If the defaults are not T-Cube settings, nothing is written and nothing is
                // logged.
                TCubeLaserDiodeSettings tCubeLaserDiodeSettings = defaultSettings as TCubeLaserDiodeSettings;
                if (tCubeLaserDiodeSettings == null)
                    return;

                Control().WriteOverrideSettings(xmlElement, tCubeLaserDiodeSettings.Control());
                DisplayMode().WriteOverrideSettings(xmlElement, tCubeLaserDiodeSettings.DisplayMode());
                // DisplayIntensity() returns the DisplaySettings section, not an intensity number.
                DisplayIntensity().WriteOverrideSettings(xmlElement, tCubeLaserDiodeSettings.DisplayIntensity());
                InputSource().WriteOverrideSettings(xmlElement, tCubeLaserDiodeSettings.InputSource());
                LaserPolarity().WriteOverrideSettings(xmlElement, tCubeLaserDiodeSettings.LaserPolarity());
                PowerCalib().WriteOverrideSettings(xmlElement, tCubeLaserDiodeSettings.PowerCalib());
            }
            catch (Exception e)
            {
                // This shares event group 1074 and its message with WriteSettings.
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
            // mergeMode is ignored. MergeLoadedSettings is always used for each section.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserControlSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserDisplaySettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserDisplayModeSetting, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserInputSourceSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserPolaritySettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LaserPowerFactorSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }

        /// <summary>
        /// Retrieves the control settings.
        /// </summary>
        /// <returns>ControlSettings.</returns>
        public ControlSettings Control()
        {
                return GetSettings(DeviceSettingsSectionIDs.LaserControlSettings) as ControlSettings;
        }

        /// <summary>
        /// Gets the display intensity settings.
        /// </summary>
        /// <returns>DisplaySettings.</returns>
        public DisplaySettings DisplayIntensity()
        {
            // Named DisplayIntensity but returns the whole DisplaySettings section. The result is
            // null if the section is absent.
            return GetSettings(DeviceSettingsSectionIDs.LaserDisplaySettings) as DisplaySettings;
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
        /// Gets the power calib factor settings section.
        /// </summary>
        /// <returns>PowerCalibFactorSettings.</returns>
        public PowerCalibFactorSettings PowerCalib()
        {
                return GetSettings(DeviceSettingsSectionIDs.LaserPowerFactorSettings) as PowerCalibFactorSettings;
        }
    }
}
