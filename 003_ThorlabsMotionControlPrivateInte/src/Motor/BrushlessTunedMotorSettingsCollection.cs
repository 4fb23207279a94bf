/*
 * Assembles the settings collection for a tuned brushless motor. The constructor gives the base a
 * StageAxisSettings and adds nine more sections by ID, and the typed accessors fetch them back by
 * the same IDs with an as-cast. ReadSettings, WriteSettings and the two override methods call the
 * base first and then each section in a fixed order. Any exception is caught and logged, so the
 * remaining sections are skipped and the caller sees nothing. After reading, joystick speeds still
 * at zero are derived from the control defaults. Merge forwards to each section, and most sections
 * use loaded-settings mode whatever mode the caller asks for.
 */
using System;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /// <summary>
    /// Settings applied to TLDS motors. This is the base class for all TLDS motors,
    /// each motor supported by the TLDS In-box driver should get a settings class derived from this one.
    /// </summary>
    public class BrushlessTunedMotorSettingsCollection : MotorDeviceSettingsCollection
    {
        /// <summary>
        /// Creates two current-loop entries and three position-loop entries. As the note on the
        /// position-loop line says, the tracking algorithm assumes three PID loops, so that count
        /// has to stay at 3.
        /// </summary>
        public BrushlessTunedMotorSettingsCollection(DeviceSettingsDetails settingsState) : base(settingsState, new StageAxisSettings(), true)
        {
            AddSettings(DeviceSettingsSectionIDs.BrushlessCurrentLoopSettingsArray, new BrushlessCurrentLoopSettingsArray(2));
            AddSettings(DeviceSettingsSectionIDs.BrushlessElectricOutputSettings, new BrushlessElectricOutputSettings());
            AddSettings(DeviceSettingsSectionIDs.BrushlessPositionLoopSettingsArray, new BrushlessPositionLoopSettingsArray(3)); //Note: TDC-001 brushless ActiveVelocity Tracking algorithm assumes 3 PID loops
            AddSettings(DeviceSettingsSectionIDs.BrushlessTrackSettleSettings, new BrushlessTrackSettleSettings());
            AddSettings(DeviceSettingsSectionIDs.HardwareTriggeringSettings, new HardwareTriggeringSettings());
            AddSettings(DeviceSettingsSectionIDs.JoystickSettings, new JoystickSettings(1000, 50));
            AddSettings(DeviceSettingsSectionIDs.VelocityProfileSettings, new VelocityProfileSettings());
            AddSettings(DeviceSettingsSectionIDs.LCDMoveSettings, new LCDMoveSettings());
            AddSettings(DeviceSettingsSectionIDs.TriggerIOConfig, new TriggerIOConfigSettings());
        }
        /// <summary>
        /// Copy constructor. It passes source to the base constructor and adds no sections of its
        /// own.
        /// </summary>
        public BrushlessTunedMotorSettingsCollection(DeviceSettingsDetails settingsState, BrushlessTunedMotorSettingsCollection source) : base(settingsState, source)
        {
        }
        ~BrushlessTunedMotorSettingsCollection()
        {
        }

        /// <summary>
        /// Registers ConstructDeviceSettings with the manager singleton for the given device type
        /// id. Later construction for that type then produces this collection.
        /// </summary>
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        /// <summary>
        /// Matches the delegate registered above. Each call returns a new collection with freshly
        /// constructed sections.
        /// </summary>
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new BrushlessTunedMotorSettingsCollection(settingsState);
        }
        /// <summary>
        /// Builds the clone through the copy constructor, using the new settingsState and this
        /// collection as source.
        /// </summary>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new BrushlessTunedMotorSettingsCollection(settingsState, this);
        }

        /// <summary>
        /// The base reads first, then each section reads its own values from xmlElement. Joystick
        /// VerifyDefaults is called with Physical() before the joystick's own ReadSettings. The
        /// accessors are used without null checks, so a missing section raises an exception that
        /// the catch below logs.
        /// </summary>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadSettings(xmlElement);

                BrushlessCurrentLoopArray().ReadSettings(xmlElement);
                BrushlessElectricOutput().ReadSettings(xmlElement);
                BrushlessPositionLoopArray().ReadSettings(xmlElement);
                BrushlessTrackSettle().ReadSettings(xmlElement);
                Joystick().VerifyDefaults(Physical());
                Joystick().ReadSettings(xmlElement);
                StageAxis().ReadSettings(xmlElement);
                VelocityProfile().ReadSettings(xmlElement);
                HardwareTriggering().ReadSettings(xmlElement);
                LCDMove().ReadSettings(xmlElement);
                Triggering().ReadSettings(xmlElement);

                // If the high-gear max velocity is still 0 after reading, all four joystick values
                // are derived from the control defaults, with low gear at 0.2 times high gear. For
                // example, DefMaxVel 10 and DefAccn 5 give high gear 10 and 5 and low gear 2 and
                // 1. A nonzero high-gear velocity leaves all four values as read.
                JoystickSettings Joy = Joystick();
                if (Joy != null)
                {
                    if (Joy.HighGearMaxVel == 0)
                    {
                        ControlSettings c = Control();
                        Joy.HighGearMaxVel = c.DefMaxVel;
                        Joy.HighGearAccn = c.DefAccn;
                        Joy.LowGearMaxVel = c.DefMaxVel * 0.2m;
                        Joy.LowGearAccn = c.DefAccn * 0.2m;
                    }
                }

                // Reached only when every read above succeeded, because an exception jumps
                // straight to the catch.
                ValidateDriveArrayVelocities();
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, with no rethrow or return value. Sections
                // after the failing one keep whatever values they had before.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", e);
            }
        }
        /// <summary>
        /// Writes in the same section order as ReadSettings. StageAxis() reaches the
        /// PhysicalSettings section, and Triggering() reaches TriggerIOConfig.
        /// </summary>
        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                // The base writes its part before any section below adds its own elements.
                base.WriteSettings(xmlElement);

                BrushlessCurrentLoopArray().WriteSettings(xmlElement);
                BrushlessElectricOutput().WriteSettings(xmlElement);
                BrushlessPositionLoopArray().WriteSettings(xmlElement);
                BrushlessTrackSettle().WriteSettings(xmlElement);
                Joystick().WriteSettings(xmlElement);
                StageAxis().WriteSettings(xmlElement);
                VelocityProfile().WriteSettings(xmlElement);
                HardwareTriggering().WriteSettings(xmlElement);
                LCDMove().WriteSettings(xmlElement);
                Triggering().WriteSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: ", e);
            }
        }
        /// <summary>
        /// Only a subset of sections take part in override reading. Electric output, track settle
        /// and stage axis are not called here, although ReadSettings reads them.
        /// </summary>
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadOverrideSettings(xmlElement);

                Joystick().ReadOverrideSettings(xmlElement);
                VelocityProfile().ReadOverrideSettings(xmlElement);
                HardwareTriggering().ReadOverrideSettings(xmlElement);
                BrushlessPositionLoopArray().ReadOverrideSettings(xmlElement);
                BrushlessCurrentLoopArray().ReadOverrideSettings(xmlElement);
                LCDMove().ReadOverrideSettings(xmlElement);
                Triggering().ReadOverrideSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadOverrideSettings failed: ", e);
            }
        }
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                // Returns before anything is written, base overrides included, when
                // defaultSettings is null or not a BrushlessTunedMotorSettingsCollection.
                // Otherwise each section is written against its counterpart in Default.
                BrushlessTunedMotorSettingsCollection Default = defaultSettings as BrushlessTunedMotorSettingsCollection;
                if (Default == null)
                    return;

                base.WriteOverrideSettings(xmlElement, defaultSettings);

                Joystick().WriteOverrideSettings(xmlElement, Default.Joystick());
                VelocityProfile().WriteOverrideSettings(xmlElement, Default.VelocityProfile());
                HardwareTriggering().WriteOverrideSettings(xmlElement, Default.HardwareTriggering());
                BrushlessPositionLoopArray().WriteOverrideSettings(xmlElement, Default.BrushlessPositionLoopArray());
                BrushlessCurrentLoopArray().WriteOverrideSettings(xmlElement, Default.BrushlessCurrentLoopArray());
                LCDMove().WriteOverrideSettings(xmlElement, Default.LCDMove());
                Triggering().WriteOverrideSettings(xmlElement, Default.Triggering());
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteOverrideSettings failed: ", e);
            }
        }

        /// <summary>
        /// The base merge runs first, then each section ID is merged. Only the current-loop array,
        /// electric output, position-loop array and track-settle sections follow the caller's
        /// mergeMode. The other six always use MergeLoadedSettings.
        /// </summary>
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            base.Merge(deviceSettings, mergeOption, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PhysicalSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings); // hard code the physical settings to always merge_loaded, relevant only when MergeIDLAccepted
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.BrushlessCurrentLoopSettingsArray, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.BrushlessElectricOutputSettings, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.BrushlessPositionLoopSettingsArray, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.BrushlessTrackSettleSettings, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.JoystickSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings); // hard code the joystick settings to always merge_loaded, relevant only when MergeIDLAccepted
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.VelocityProfileSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.HardwareTriggeringSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LCDMoveSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.TriggerIOConfig, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }

        /// <summary>
        /// Each accessor looks up its section by ID and as-casts it. The result is null when what
        /// GetSettings returns is not of the expected type.
        /// </summary>
        public BrushlessCurrentLoopSettingsArray BrushlessCurrentLoopArray()
        {
            return GetSettings(DeviceSettingsSectionIDs.BrushlessCurrentLoopSettingsArray) as BrushlessCurrentLoopSettingsArray;
        }
        public BrushlessElectricOutputSettings BrushlessElectricOutput()
        {
            return GetSettings(DeviceSettingsSectionIDs.BrushlessElectricOutputSettings) as BrushlessElectricOutputSettings;
        }
        public BrushlessPositionLoopSettingsArray BrushlessPositionLoopArray()
        {
            return GetSettings(DeviceSettingsSectionIDs.BrushlessPositionLoopSettingsArray) as BrushlessPositionLoopSettingsArray;
        }
        public BrushlessTrackSettleSettings BrushlessTrackSettle()
        {
            return GetSettings(DeviceSettingsSectionIDs.BrushlessTrackSettleSettings) as BrushlessTrackSettleSettings;
        }
        public HardwareTriggeringSettings HardwareTriggering()
        {
            return GetSettings(DeviceSettingsSectionIDs.HardwareTriggeringSettings) as HardwareTriggeringSettings;
        }
        public JoystickSettings Joystick()
        {
            return GetSettings(DeviceSettingsSectionIDs.JoystickSettings) as JoystickSettings;
        }
        /// <summary>
        /// Reads the PhysicalSettings slot, which the base constructor is given a StageAxisSettings
        /// instance for.
        /// </summary>
        public StageAxisSettings StageAxis()
        {
            return GetSettings(DeviceSettingsSectionIDs.PhysicalSettings) as StageAxisSettings;
        }
        public VelocityProfileSettings VelocityProfile()
        {
            return GetSettings(DeviceSettingsSectionIDs.VelocityProfileSettings) as VelocityProfileSettings;
        }
        public LCDMoveSettings LCDMove()
        {
            return GetSettings(DeviceSettingsSectionIDs.LCDMoveSettings) as LCDMoveSettings;
        }
        /// <summary>
        /// Returns the TriggerIOConfig section, which is separate from the HardwareTriggering
        /// section above.
        /// </summary>
        public TriggerIOConfigSettings Triggering()
        {
            return GetSettings(DeviceSettingsSectionIDs.TriggerIOConfig) as TriggerIOConfigSettings;
        }
    }
}
