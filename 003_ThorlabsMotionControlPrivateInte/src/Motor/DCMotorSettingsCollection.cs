/*
 * Builds and keeps the settings collection for a DC servo motor. The constructor adds button, DC
 * servo, potentiometer and encoder sections on top of the motor base collection. The XML and merge
 * overrides go through the base first and then through each section in a fixed order. Sections are
 * fetched by ID through typed accessors, so every step relies on the constructor having added
 * them. Every XML method catches and logs its exceptions, so callers never see a failure, and a
 * collection may end up only partly read or written.
 */
using System;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Logging;

// ReSharper disable once CheckNamespace

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    using DeviceSettingsUseType = DeviceSettingsSectionBase.DeviceSettingsUseType;
    using DeviceSettingsUseOptionType = DeviceSettingsSectionBase.DeviceSettingsUseOptionType;
    using MergeMode = DeviceSettingsSectionBase.MergeMode;

    public class DCMotorSettingsCollection : MotorDeviceSettingsCollection
    {
        /// <summary>
        /// A fresh physical-settings section goes to the base. Each section added below is stored
        /// under its section ID and later fetched by the accessors.
        /// </summary>
        public DCMotorSettingsCollection(DeviceSettingsDetails settingsState)
            : base(settingsState, new ThorlabsMotorPhysicalSettings(), false)
        {
            AddSettings(DeviceSettingsSectionIDs.ButtonSettings, new ButtonSettings());
            AddSettings(DeviceSettingsSectionIDs.DCServoSettings, new DCServoSettings());
            AddSettings(DeviceSettingsSectionIDs.PotentiometerSettings, new PotentiometerSettings());
            AddSettings(DeviceSettingsSectionIDs.EncoderSettings, new EncoderSettings());
        }

        /// <summary>
        /// Nothing is added here; the source goes to the base constructor, and the accessors then
        /// find whatever sections the collection holds.
        /// </summary>
        public DCMotorSettingsCollection(DeviceSettingsDetails settingsState, DCMotorSettingsCollection source)
            : base(settingsState, source)
        {
        }

        ~DCMotorSettingsCollection()
        {
        }

        /// <summary>
        /// Creates a new collection from this one through the copying constructor, tied to the
        /// given settings state.
        /// </summary>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new DCMotorSettingsCollection(settingsState, this);
        }

        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                // The base is read first, and the velocity check runs last so it sees every
                // section just read. If any step throws, the steps after it are skipped and the
                // error is only logged.
                base.ReadSettings(xmlElement);
                Button().ReadSettings(xmlElement);
                Potentiometer().ReadSettings(xmlElement);
                DCServo().ReadSettings(xmlElement);
                ValidateDriveArrayVelocities();
            }
            catch (Exception Tracked)
            { EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", Tracked); }
        }

        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                base.WriteSettings(xmlElement);
                Button().WriteSettings(xmlElement);
                DCServo().WriteSettings(xmlElement);
                Potentiometer().WriteSettings(xmlElement);
            }
            catch (Exception Tracked)
            { EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: ", Tracked); }
        }

        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadOverrideSettings(xmlElement);
                Button().ReadOverrideSettings(xmlElement);
                DCServo().ReadOverrideSettings(xmlElement);
                Potentiometer().ReadOverrideSettings(xmlElement);
            }
            catch (Exception Tracked)
            { EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadOverrideSettings failed: ", Tracked); }
        }

        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                // A null default, or one of another collection type, makes the cast yield null,
                // and the method returns before anything, base data included, is written.
                DCMotorSettingsCollection defaultData = defaultSettings as DCMotorSettingsCollection;
                if (defaultData == null)
                {
                    return;
                }
                base.WriteOverrideSettings(xmlElement, defaultSettings);
                // Each section is paired with the same section of the default collection, which
                // the accessors of defaultData supply.
                Button().WriteOverrideSettings(xmlElement, defaultData.Button());
                DCServo().WriteOverrideSettings(xmlElement, defaultData.DCServo());
                Potentiometer().WriteOverrideSettings(xmlElement, defaultData.Potentiometer());
            }
            catch (Exception Tracked)
            { EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteOverrideSettings failed: ", Tracked); }
        }

        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsUseOptionType mergeOption, MergeMode mergeMode)
        {
            // The caller's merge mode applies only to the base merge; each section below is merged
            // with MergeLoadedSettings whatever mode was passed.
            base.Merge(deviceSettings, mergeOption, mergeMode);

            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PhysicalSettings, MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.EncoderSettings, MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.DCServoSettings, MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PotentiometerSettings, MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.ButtonSettings, MergeMode.MergeLoadedSettings);
        }

        /// <summary>
        /// Each accessor casts with as, so it returns null rather than throwing when the section is
        /// absent or of another type. The XML methods above call these accessors without a null
        /// check, and any exception that results ends in their catch block.
        /// </summary>
        public ThorlabsMotorPhysicalSettings ThorlabsMotorPhysical()
        {
            return GetSettings(DeviceSettingsSectionIDs.PhysicalSettings) as ThorlabsMotorPhysicalSettings;
        }

        public DCServoSettings DCServo()
        {
            return GetSettings(DeviceSettingsSectionIDs.DCServoSettings) as DCServoSettings;
        }

        public PotentiometerSettings Potentiometer()
        {
            return GetSettings(DeviceSettingsSectionIDs.PotentiometerSettings) as PotentiometerSettings;
        }

        public ButtonSettings Button()
        {
            return GetSettings(DeviceSettingsSectionIDs.ButtonSettings) as ButtonSettings;
        }
    }
}
