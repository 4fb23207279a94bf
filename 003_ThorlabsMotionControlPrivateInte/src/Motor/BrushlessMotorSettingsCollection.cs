/*
 * Holds the settings sections for a brushless motor device and moves them between XML, a set of
 * defaults and other collections. The constructor adds each brushless, joystick, triggering and
 * velocity profile section under a section ID, and the accessor methods at the end fetch the same
 * sections back by that ID. ReadSettings, WriteSettings and their override counterparts call the
 * base class first and then each section in a fixed order, all inside one try block that logs
 * failures instead of throwing. A static factory method can be registered with
 * DeviceSettingsManager so that it builds a fresh collection for a device type ID.
 */
using System;
using System.Linq;
using System.Xml;

using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.PrivateInternal.Internal;

using Thorlabs.MotionControl.PrivateInternal.Settings;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /// <summary>
    /// The physical section of this collection is a StageAxisSettings; StageAxis() reads it back
    /// under the PhysicalSettings ID.
    /// </summary>
    public class BrushlessMotorSettingsCollection : MotorDeviceSettingsCollection
    {
        /// <summary>
        /// Each section starts from its own defaults until ReadSettings fills it from XML, and the
        /// accessors find the sections by these same IDs, so an ID changed here must also change in
        /// its accessor.
        /// </summary>
        public BrushlessMotorSettingsCollection(DeviceSettingsDetails settingsState)
            : base(settingsState, new StageAxisSettings(), true)
        {
#pragma warning disable 0618
            // Add Brushless Motor Settings
            AddSettings(DeviceSettingsSectionIDs.BrushlessCurrentLoopSettings, new BrushlessCurrentLoopSettings());
            AddSettings(DeviceSettingsSectionIDs.BrushlessSettledLoopSettings, new BrushlessSettledLoopSettings());
            AddSettings(DeviceSettingsSectionIDs.BrushlessElectricOutputSettings, new BrushlessElectricOutputSettings());
            AddSettings(DeviceSettingsSectionIDs.BrushlessPositionLoopSettings, new BrushlessPositionLoopSettings());
            AddSettings(DeviceSettingsSectionIDs.BrushlessTrackSettleSettings, new BrushlessTrackSettleSettings());
            AddSettings(DeviceSettingsSectionIDs.HardwareTriggeringSettings, new HardwareTriggeringSettings());
            AddSettings(DeviceSettingsSectionIDs.JoystickSettings, new JoystickSettings(1000, 50));
            AddSettings(DeviceSettingsSectionIDs.VelocityProfileSettings, new VelocityProfileSettings());
#pragma warning restore 0618
        }

        /// <summary>
        /// Clone uses this overload; it hands source to the base constructor and adds no sections
        /// of its own.
        /// </summary>
        public BrushlessMotorSettingsCollection(DeviceSettingsDetails settingsState, BrushlessMotorSettingsCollection source)
            : base(settingsState, source)
        {
        }

        ~BrushlessMotorSettingsCollection()
        {
        }

        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            // Registers ConstructDeviceSettings as the builder for deviceTypeId, so the manager
            // can create a default brushless collection for that device type.
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new BrushlessMotorSettingsCollection(settingsState);
        }

        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new BrushlessMotorSettingsCollection(settingsState, this);
        }

        //Read XML settings and store them in _SettingsList
        internal override void ReadSettings(XmlElement xmlElement)
        {
            // An exception from any section stops the reads that follow it, while sections already
            // read keep their new values; the error is only logged, so the caller is not told.
            try
            {
                // The base sections are read first, so Physical() and Control() below already hold
                // loaded values.
                base.ReadSettings(xmlElement);

                BrushlessCurrentLoop().ReadSettings(xmlElement);
                BrushlessSettledLoop().ReadSettings(xmlElement);
                BrushlessElectricOutput().ReadSettings(xmlElement);
                BrushlessPositionLoop().ReadSettings(xmlElement);
                BrushlessTrackSettle().ReadSettings(xmlElement);

                // Joystick default no longer in control section. Verify it has valid
                // settings and if only the control section was loaded from the legacy motor config fix it
                Joystick().VerifyDefaults(Physical());

                // VerifyDefaults runs before the joystick section is read, so joystick values
                // present in the XML overwrite whatever the check set.
                Joystick().ReadSettings(xmlElement);

                StageAxis().ReadSettings(xmlElement);

                VelocityProfile().ReadSettings(xmlElement);

                HardwareTriggering().ReadSettings(xmlElement);

                // BS-25 Joystick speeds are off by factor of two. Are not present in any xml we release.
                // Only needed for one dev lot. Fix at load time
                JoystickSettings joystick = Joystick();
                // A HighGearMaxVel of 0 after loading counts as missing joystick speeds: with
                // DefMaxVel 10 and DefAccn 5, high gear gets 10 and 5 and low gear gets 2 and 1, a
                // fifth of each.
                if (joystick != null && joystick.HighGearMaxVel == 0)
                {
                    // Joystick speeds not in xml - copy from Control settings
#pragma warning disable 0618
                    ControlSettings control = Control();
#pragma warning restore 0618
                    joystick.HighGearMaxVel = control.DefMaxVel;
                    joystick.HighGearAccn = control.DefAccn;
                    joystick.LowGearMaxVel = control.DefMaxVel * 0.2m;
                    joystick.LowGearAccn = control.DefAccn * 0.2m;
                }

                // Validation runs after every section is read, including the joystick fallback
                // above, so it sees the final velocities.
                ValidateDriveArrayVelocities();
            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", e);
            }
        }

        //Write the default settings section to the settings XML document
        internal override void WriteSettings(XmlElement xmlElement)
        {
            // Sections are written in the same order they are read; a failure stops the remaining
            // writes and is only logged.
            try
            {
                base.WriteSettings(xmlElement);

                BrushlessCurrentLoop().WriteSettings(xmlElement);
                BrushlessSettledLoop().WriteSettings(xmlElement);
                BrushlessElectricOutput().WriteSettings(xmlElement);
                BrushlessPositionLoop().WriteSettings(xmlElement);
                BrushlessTrackSettle().WriteSettings(xmlElement);

                Joystick().WriteSettings(xmlElement);

                StageAxis().WriteSettings(xmlElement); 
                
                VelocityProfile().WriteSettings(xmlElement);

                HardwareTriggering().WriteSettings(xmlElement);

            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: ", e);
            }
        }

        //Read XML override settings and store them in _SettingsList
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            // Beyond the base sections, only joystick, velocity profile and hardware triggering
            // take override values; the brushless loop and stage axis sections are not touched
            // here.
            try
            {
                base.ReadOverrideSettings(xmlElement);

                Joystick().ReadOverrideSettings(xmlElement);

                VelocityProfile().ReadOverrideSettings(xmlElement);

                HardwareTriggering().ReadOverrideSettings(xmlElement);

            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadOverrideSettings failed: ", e);
            }
        }

        //Write the override settings section to the default settings XML document
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                // If the defaults are not a brushless collection, the method returns before
                // anything is written, base sections included.
                BrushlessMotorSettingsCollection defSettings = defaultSettings as BrushlessMotorSettingsCollection;
                if (defSettings == null)
                    return;

                base.WriteOverrideSettings(xmlElement, defSettings);

                Joystick().WriteOverrideSettings(xmlElement, defSettings.Joystick());

                VelocityProfile().WriteOverrideSettings(xmlElement, defSettings.VelocityProfile());

                HardwareTriggering().WriteOverrideSettings(xmlElement, defSettings.HardwareTriggering());


            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteOverrideSettings failed: ", e);
            }
        }

        /// <summary>
        /// Physical, joystick, velocity profile and hardware triggering are always merged with
        /// MergeLoadedSettings whatever mode the caller passes; only the five brushless loop
        /// sections follow mergeMode.
        /// </summary>
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            base.Merge(deviceSettings, mergeOption, mergeMode);
#pragma warning disable 0618
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PhysicalSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);    // BS-40
#pragma warning restore 0618
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.BrushlessCurrentLoopSettings, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.BrushlessSettledLoopSettings, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.BrushlessElectricOutputSettings, mergeMode);        
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.BrushlessPositionLoopSettings, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.BrushlessTrackSettleSettings, mergeMode);            
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.JoystickSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);   // IN-109
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.VelocityProfileSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);   // BS-40
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.HardwareTriggeringSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);   // BS-40
        }

        /// <summary>
        /// Each accessor returns null when the section stored under its ID is of another type,
        /// because of the as cast; only the joystick fallback in ReadSettings checks for null
        /// before use.
        /// </summary>
        public BrushlessCurrentLoopSettings BrushlessCurrentLoop() { return GetSettings(DeviceSettingsSectionIDs.BrushlessCurrentLoopSettings) as BrushlessCurrentLoopSettings; }

        public BrushlessSettledLoopSettings BrushlessSettledLoop() { return GetSettings(DeviceSettingsSectionIDs.BrushlessSettledLoopSettings) as BrushlessSettledLoopSettings; }

        public BrushlessElectricOutputSettings BrushlessElectricOutput() { return GetSettings(DeviceSettingsSectionIDs.BrushlessElectricOutputSettings) as BrushlessElectricOutputSettings; }

        public BrushlessPositionLoopSettings BrushlessPositionLoop() { return GetSettings(DeviceSettingsSectionIDs.BrushlessPositionLoopSettings) as BrushlessPositionLoopSettings; }

        public BrushlessTrackSettleSettings BrushlessTrackSettle() { return GetSettings(DeviceSettingsSectionIDs.BrushlessTrackSettleSettings) as BrushlessTrackSettleSettings; }

        public HardwareTriggeringSettings HardwareTriggering() { return GetSettings(DeviceSettingsSectionIDs.HardwareTriggeringSettings) as HardwareTriggeringSettings; }

        public JoystickSettings Joystick() { return GetSettings(DeviceSettingsSectionIDs.JoystickSettings) as JoystickSettings; }

        public StageAxisSettings StageAxis() { return GetSettings(DeviceSettingsSectionIDs.PhysicalSettings) as StageAxisSettings; }

        public VelocityProfileSettings VelocityProfile() { return GetSettings(DeviceSettingsSectionIDs.VelocityProfileSettings) as VelocityProfileSettings; }
    }
}
