/*
 * Holds the common motor settings as ten sections that the constructor registers under fixed IDs,
 * plus an optional encoder section that is created on demand. The physical and control sections
 * are also kept in protected properties, and the same objects are handed to the drive-button
 * section so that it can derive its velocities from them. Read and write cover all sections.
 * Override read and override write cover a subset that leaves out General and Encoder, and Merge
 * covers nine sections. Every XML operation resets InternalVersion to zero first and logs
 * exceptions instead of rethrowing them.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    using System;
    using System.Xml;

    using Thorlabs.MotionControl.PrivateInternal.Internal;
    using Thorlabs.MotionControl.PrivateInternal.Settings;
    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.Tools.Logging;

    #region MotorDeviceSettings

    public abstract class MotorDeviceSettingsCollection : DeviceSettings
    {
        ///////////////////////////////////////////////////////////////////////////////////////////////////////////
        #region Private members

        protected PhysicalSettings PhysicalSettings { get; private set; }
        /// <summary>
        /// Both properties point at the same objects that are registered as sections. The copy
        /// constructor re-points them to the copy's own sections.
        /// </summary>
        protected ControlSettings ControlSettings { get; private set; }

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////
        #endregion

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////
        #region Public methods

        public EncoderSettings CreateEncoder()
        {
            // Calling this more than once is harmless: the encoder section is added only when it
            // is absent, and the same instance is returned afterwards.
            if (Encoder() == null)
            {
                AddSettings(DeviceSettingsSectionIDs.EncoderSettings, new EncoderSettings());
            }

            return Encoder();
        }

        public bool IsDriveArrayInitialized()
        {
            // If no drive array section is present, DriveArraySettings() returns null and the call
            // throws. The catch turns that, or any other exception, into false.
            try
            {
                DriveButtonArraySettings driveArraySetting = DriveArraySettings();
                return driveArraySetting.IsInitialized();
            }
            catch
            {
                return false;
            }
        }

        public void ValidateDriveArrayVelocities()
        {
            // The top speed is capped by the lower of the physical continuous limit and the
            // control default. For example, MaxContinuousVel 2.0 and DefMaxVel 2.6 give 2.0.
            decimal maxVelocity = Math.Min(PhysicalSettings.MaxContinuousVel, ControlSettings.DefMaxVel);
            DriveButtonArraySettings driveArraySetting = DriveArraySettings();
            if (driveArraySetting != null)
            {
                // Thanks to short-circuiting, Velocities[3] is read only once the array reports it
                // is initialized. Velocities are rebuilt when the array is uninitialized or its
                // fourth speed exceeds the cap. A fourth speed at or below the cap keeps the
                // existing values.
                if (DriveArraySettings().IsInitialized() == false ||
                    maxVelocity < driveArraySetting.Velocities[3])
                {
                    // The four speeds are 25%, 50%, 75% and 100% of the cap. With a cap of 2.0
                    // they become 0.5, 1.0, 1.5 and 2.0.
                    driveArraySetting.Velocities = new decimal[4] { maxVelocity * 0.25m, maxVelocity * 0.5m, maxVelocity * 0.75m, maxVelocity };
                }
            }
        }

        #endregion

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////
        #region Internal methods

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////

        protected internal MotorDeviceSettingsCollection(DeviceSettingsDetails settingsState, PhysicalSettings physicalSettings, bool usePersistedValues)
            : base(settingsState)
        {
            // The given PhysicalSettings object is itself stored as the section, so the property
            // and the section share one instance.
            PhysicalSettings = physicalSettings;
            AddSettings(DeviceSettingsSectionIDs.PhysicalSettings, PhysicalSettings);
            AddSettings(DeviceSettingsSectionIDs.GeneralMotorSettings, new GeneralSettings());
            // Only the home and limit sections receive usePersistedValues.
            AddSettings(DeviceSettingsSectionIDs.HomeSettings, new HomeSettings(usePersistedValues));
            AddSettings(DeviceSettingsSectionIDs.JogSettings, new JogSettings());
            // ControlSettings must exist before the drive array section is built, because that
            // section takes both it and PhysicalSettings.
            ControlSettings = new ControlSettings();
            AddSettings(DeviceSettingsSectionIDs.ControlSettings, ControlSettings);
            AddSettings(DeviceSettingsSectionIDs.LimitSettings, new LimitSettings(usePersistedValues));
            AddSettings(DeviceSettingsSectionIDs.MiscSettings, new MiscSettings());
            AddSettings(DeviceSettingsSectionIDs.NonDeviceSettings, new NonDeviceSettings());
            AddSettings(DeviceSettingsSectionIDs.RotationSettings, new RotationalSettings());
            AddSettings(DeviceSettingsSectionIDs.DriveArraySettings, new DriveButtonArraySettings(PhysicalSettings, ControlSettings));
        }


        protected internal MotorDeviceSettingsCollection(DeviceSettingsDetails settingsState, MotorDeviceSettingsCollection source)
            : base(source, settingsState)
        {
            // PhysicalSettings and ControlSettings refer to this copy's own sections.
            PhysicalSettings = Physical();
            ControlSettings = Control();
        }

        ~MotorDeviceSettingsCollection() { }


        #endregion

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////
        #region DeviceSettings

        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                // The section order here differs from the write order below (Physical before
                // General). Each section reads its own part of the same element.
                InternalVersion = 0;
                base.ReadSettings(xmlElement);
                Physical().ReadSettings(xmlElement);
                General().ReadSettings(xmlElement);
                Control().ReadSettings(xmlElement);
                Home().ReadSettings(xmlElement);
                Jog().ReadSettings(xmlElement);
                Limit().ReadSettings(xmlElement);
                Misc().ReadSettings(xmlElement);
                NonDeviceSettings().ReadSettings(xmlElement);
                DriveArraySettings().ReadSettings(xmlElement);
                Rotation().ReadSettings(xmlElement);

                // The encoder section is created only when the XML has an Encoder child element.
                // The section then reads from the parent element, as every other section does.
                XmlElement encoderElement = XmlUtilities.GetChildElement(xmlElement, "Encoder", false);

                if (encoderElement != null)
                {
                    CreateEncoder().ReadSettings(xmlElement);
                }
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
                InternalVersion = 0;
                base.WriteSettings(xmlElement);
                General().WriteSettings(xmlElement);
                Physical().WriteSettings(xmlElement);
                Control().WriteSettings(xmlElement);
                Home().WriteSettings(xmlElement);
                Jog().WriteSettings(xmlElement);
                Limit().WriteSettings(xmlElement);
                Misc().WriteSettings(xmlElement);
                NonDeviceSettings().WriteSettings(xmlElement);
                DriveArraySettings().WriteSettings(xmlElement);
                Rotation().WriteSettings(xmlElement);

                // The encoder is written only if it exists, so a collection that never created one
                // writes no encoder data.
                if (Encoder() != null)
                {
                    Encoder().WriteSettings(xmlElement);
                }
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e);
            }
            }

        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            // Override reading skips the General and Encoder sections, and it is the only read
            // path that calls these sections' ReadOverrideSettings.
            try {
                InternalVersion = 0;
                base.ReadOverrideSettings(xmlElement);
                Physical().ReadOverrideSettings(xmlElement);
                Control().ReadOverrideSettings(xmlElement);
                Jog().ReadOverrideSettings(xmlElement);
                NonDeviceSettings().ReadOverrideSettings(xmlElement);
                DriveArraySettings().ReadOverrideSettings(xmlElement);
                Misc().ReadOverrideSettings(xmlElement);
                Rotation().ReadOverrideSettings(xmlElement);
                Home().ReadOverrideSettings(xmlElement);
                Limit().ReadOverrideSettings(xmlElement);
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
                InternalVersion = 0;
                MotorDeviceSettingsCollection kcubeDeviceSettings = defaultSettings as MotorDeviceSettingsCollection;
                // Defaults of another type make the method write nothing. Unlike the Kinesis
                // subclass, this method does not call base.WriteOverrideSettings.
                if (kcubeDeviceSettings == null)
                {
                    return;
                }

                // Each section writes against the matching section of the defaults collection. A
                // null default section is passed through unchanged to that section's write.
                Physical().WriteOverrideSettings(xmlElement, kcubeDeviceSettings.Physical());
                Control().WriteOverrideSettings(xmlElement, kcubeDeviceSettings.Control());
                Jog().WriteOverrideSettings(xmlElement, kcubeDeviceSettings.Jog());
                NonDeviceSettings().WriteOverrideSettings(xmlElement, kcubeDeviceSettings.NonDeviceSettings());
                DriveArraySettings().WriteOverrideSettings(xmlElement, kcubeDeviceSettings.DriveArraySettings());
                Misc().WriteOverrideSettings(xmlElement, kcubeDeviceSettings.Misc());
                Rotation().WriteOverrideSettings(xmlElement, kcubeDeviceSettings.Rotation());
                Home().WriteOverrideSettings(xmlElement, kcubeDeviceSettings.Home());
                Limit().WriteOverrideSettings(xmlElement, kcubeDeviceSettings.Limit());
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e);
            }
        }

        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            // Only Home and Limit use the caller's mergeMode, and the other seven sections always
            // use MergeLoadedSettings. Physical and Encoder are not merged, and base.Merge is not
            // called.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.GeneralMotorSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.HomeSettings, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.ControlSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LimitSettings, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.NonDeviceSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.DriveArraySettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.JogSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.RotationSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.MiscSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////
        #region Properties

        public GeneralSettings General()
        {
            return GetSettings(DeviceSettingsSectionIDs.GeneralMotorSettings) as GeneralSettings;
        }

        public EncoderSettings Encoder()
        {
            // Returns null until CreateEncoder runs, either directly or through ReadSettings
            // finding an Encoder element.
            return GetSettings(DeviceSettingsSectionIDs.EncoderSettings) as EncoderSettings;
        }

        public JogSettings Jog()
        {
            return GetSettings(DeviceSettingsSectionIDs.JogSettings) as JogSettings;
        }

        public HomeSettings Home()
        {
            return GetSettings(DeviceSettingsSectionIDs.HomeSettings) as HomeSettings;
        }

        public ControlSettings Control()
        {
            return GetSettings(DeviceSettingsSectionIDs.ControlSettings) as ControlSettings;
        }

        public LimitSettings Limit()
        {
            return GetSettings(DeviceSettingsSectionIDs.LimitSettings) as LimitSettings;
        }

        public PhysicalSettings Physical()
        {
            return GetSettings(DeviceSettingsSectionIDs.PhysicalSettings) as PhysicalSettings;
        }

        public MiscSettings Misc()
        {
            return GetSettings(DeviceSettingsSectionIDs.MiscSettings) as MiscSettings;
        }

        public NonDeviceSettings NonDeviceSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.NonDeviceSettings) as NonDeviceSettings;
        }

        public DriveButtonArraySettings DriveArraySettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.DriveArraySettings) as DriveButtonArraySettings;
        }

        public RotationalSettings Rotation()
        {
            return GetSettings(DeviceSettingsSectionIDs.RotationSettings) as RotationalSettings;
        }
        #endregion
    }

    #endregion
}
