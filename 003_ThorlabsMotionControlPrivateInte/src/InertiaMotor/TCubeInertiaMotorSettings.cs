/*
 * Combines the five settings sections of a T-Cube inertia motor controller (display, buttons,
 * drive, jog and pot) into one device settings object. The main constructor creates every section
 * and registers it under its section ID. The typed accessors later fetch each section back by that
 * ID. Reading, writing and override handling each fan out to the five sections in a fixed order
 * inside one try block, so a failure in any section is logged and the remaining sections are
 * skipped. A static factory method lets the settings manager build this class for a registered
 * device type ID.
 */
using System;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;

namespace Thorlabs.MotionControl.PrivateInternal.InertiaMotor
{
    public class TCubeInertiaMotorSettings : DeviceSettings
    {
        /// <summary>
        /// Each section is keyed by its own section ID. The typed accessors below depend on these
        /// exact pairings, since they look sections up by the same IDs.
        /// </summary>
        protected internal TCubeInertiaMotorSettings(DeviceSettingsDetails settingsState) : base(settingsState)
        {
            // the following settings sections are always created as part of device settings creation
            AddSettings(DeviceSettingsSectionIDs.InertialMotorButtonSettings,   new ButtonParameterSettings());
            AddSettings(DeviceSettingsSectionIDs.InertialMotorDisplaySettings,  new DisplayIntensitySettings());
            AddSettings(DeviceSettingsSectionIDs.InertialMotorDriveOPSettings,  new DriveParameterSettings(false));
            AddSettings(DeviceSettingsSectionIDs.InertialMotorJogSettings,      new JogParameterSettings(false));
            AddSettings(DeviceSettingsSectionIDs.InertialMotorPotSettings,      new PotParameterSettings());
        }


        /// <summary>
        /// Builds a copy from an existing settings object; all the work is done by the base
        /// constructor, which receives both the source and the new settings state.
        /// </summary>
        protected internal TCubeInertiaMotorSettings(DeviceSettingsDetails settingsState, TCubeInertiaMotorSettings source) : base(source, settingsState)
        {
        }


        ~TCubeInertiaMotorSettings()
        {
        }

        /// <summary>
        /// Registers ConstructDeviceSettings with the singleton settings manager as the factory for
        /// the given device type ID.
        /// </summary>
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }
        
        /// <summary>
        /// Matches the factory signature passed to the manager, and always builds a fresh object
        /// with every section at its defaults.
        /// </summary>
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new TCubeInertiaMotorSettings(settingsState);
        }

        /// <summary>
        /// Returns a copy built from this object under the given settings state.
        /// </summary>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new TCubeInertiaMotorSettings(settingsState, this);
        }

        /// <summary>
        /// Sections are read in the order display, button, drive, jog, pot. An exception stops the
        /// rest, so the sections already read keep their new values and the others keep their old
        /// ones.
        /// </summary>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                DisplaySettings().ReadSettings(xmlElement);
                ButtonSettings().ReadSettings(xmlElement);
                DriveOPSettings().ReadSettings(xmlElement);
                JogSettings().ReadSettings(xmlElement);
                PotSettings().ReadSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", e);    // do nothing, just keep what's set already
            }
        }

        /// <summary>
        /// Writes the sections in the same order as reading. Any exception is logged and ends the
        /// write early.
        /// </summary>
        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                DisplaySettings().WriteSettings(xmlElement);
                ButtonSettings().WriteSettings(xmlElement);
                DriveOPSettings().WriteSettings(xmlElement);
                JogSettings().WriteSettings(xmlElement);
                PotSettings().WriteSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e);    // do nothing, just keep what's set already
            }
        }

        /// <summary>
        /// Delegates override reading to each section in turn. The first failure is logged and the
        /// later sections are not read.
        /// </summary>
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                DisplaySettings().ReadOverrideSettings(xmlElement);
                ButtonSettings().ReadOverrideSettings(xmlElement);
                DriveOPSettings().ReadOverrideSettings(xmlElement);
                JogSettings().ReadOverrideSettings(xmlElement);
                PotSettings().ReadOverrideSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadSettings failed: ", e);    // do nothing, just keep what's set already
            }
        }

        /// <summary>
        /// InternalVersion is reset to 0 before anything else, even when the method then returns
        /// early. If the supplied defaults are not a TCubeInertiaMotorSettings, nothing is written.
        /// Otherwise each section is written against the matching section of the defaults.
        /// </summary>
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                InternalVersion = 0;
                TCubeInertiaMotorSettings defaults = defaultSettings as TCubeInertiaMotorSettings;
                if (defaults == null)
                {
                    return;
                }

                DisplaySettings().WriteOverrideSettings(xmlElement, defaults.DisplaySettings());
                ButtonSettings().WriteOverrideSettings(xmlElement, defaults.ButtonSettings());
                DriveOPSettings().WriteOverrideSettings(xmlElement, defaults.DriveOPSettings());
                JogSettings().WriteOverrideSettings(xmlElement, defaults.JogSettings());
                PotSettings().WriteOverrideSettings(xmlElement, defaults.PotSettings());
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e);    // do nothing, just keep what's set already
            }
        }

        /// <summary>
        /// Each of the five sections is merged from the given settings with MergeLoadedSettings, in
        /// the same section order used for reading and writing.
        /// </summary>
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.InertialMotorDisplaySettings,   DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.InertialMotorButtonSettings,    DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.InertialMotorDriveOPSettings,   DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.InertialMotorJogSettings,       DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.InertialMotorPotSettings,       DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }

        /// <summary>
        /// The as cast yields null if the section stored under this ID is of another type. Callers
        /// such as ReadSettings would then throw inside their try block.
        /// </summary>
        public DisplayIntensitySettings DisplaySettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.InertialMotorDisplaySettings) as DisplayIntensitySettings;
        }

        /// <summary>
        /// Looks up the button section by its ID; the result is null if the stored object is not a
        /// ButtonParameterSettings.
        /// </summary>
        public ButtonParameterSettings ButtonSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.InertialMotorButtonSettings) as ButtonParameterSettings;
        }

        public DriveParameterSettings DriveOPSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.InertialMotorDriveOPSettings) as DriveParameterSettings;
        }

        public JogParameterSettings JogSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.InertialMotorJogSettings) as JogParameterSettings;
        }

        public PotParameterSettings PotSettings()
        {
            // Returns the pot section, or null under the same type check as the other accessors.
            return GetSettings(DeviceSettingsSectionIDs.InertialMotorPotSettings) as PotParameterSettings;
        }
    }
}
