/*
 * Builds the settings collection for a K-Cube stepper motor on top of the Kinesis motor
 * collection, adding stepper velocity profile, calibration, PID encoder loop and encoder sections.
 * A static factory method can be registered with the device settings manager so this collection is
 * created for a given device type ID. XML reading and writing run the base first and then each
 * section in a fixed order, skipping the PID loop section when it cannot be found. Exceptions are
 * caught and logged rather than passed to the caller. Merging uses the caller's mode for the base
 * and MergeLoadedSettings for every section.
 */
using System;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
using DeviceSettingsUseType = Internal.DeviceSettingsSectionBase.DeviceSettingsUseType;
using DeviceSettingsUseOptionType = Internal.DeviceSettingsSectionBase.DeviceSettingsUseOptionType;
using MergeMode = Internal.DeviceSettingsSectionBase.MergeMode;
using DeviceSettingsSectionIDs = Internal.DeviceSettingsSectionIDs;

public class KCubeStepperMotorSettingsCollection : KinesisMotorDeviceSettingsCollection
{
    /// <summary>
    /// Sections are stored under their IDs, and the accessors below use those IDs to find them.
    /// </summary>
    public KCubeStepperMotorSettingsCollection(DeviceSettingsDetails settingsState) : base(settingsState, new ThorlabsMotorPhysicalSettings(), false)
    {
        AddSettings(DeviceSettingsSectionIDs.StepperVelocityProfileSetting, new StepperVelocityProfileSettings());
        AddSettings(DeviceSettingsSectionIDs.CalibrationData, new CalibrationSettings());
        AddSettings(DeviceSettingsSectionIDs.PIDEncoderSettings, new PIDLoopEncoderSettings());
        AddSettings(DeviceSettingsSectionIDs.EncoderSettings, new EncoderSettings());
    }

    /// <summary>
    /// Adds no sections; the source goes to the base constructor, and the accessors find whatever
    /// the collection then holds.
    /// </summary>
    public KCubeStepperMotorSettingsCollection(DeviceSettingsDetails settingsState, KCubeStepperMotorSettingsCollection source) : base(settingsState, source)
    {
    }

    ~KCubeStepperMotorSettingsCollection()
    {
    }

    /// <summary>
    /// Hands ConstructDeviceSettings to the manager singleton, so the manager can create this
    /// collection type for the given device type ID.
    /// </summary>
    static public void RegisterDeviceSettingsFactory(uint deviceTypeId)
    {
        DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
    }

    /// <summary>
    /// Matches the factory signature and builds a new collection with its default sections for the
    /// given settings state.
    /// </summary>
    static public DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
    {
        return (new KCubeStepperMotorSettingsCollection(settingsState));
    }

    public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
    {
        return new KCubeStepperMotorSettingsCollection(settingsState, this);
    }

    internal override void ReadSettings(XmlElement xmlElement)
    {
        try
        {
            base.ReadSettings(xmlElement);
            StepperVelocityProfile().ReadSettings(xmlElement);
            Calibration().ReadSettings(xmlElement);
            // The null check lets reading go on when no PID section is present; the other sections
            // are used without such a check. The velocity check follows once every section has
            // been read.
            if (PIDLoopEncoder() != null) PIDLoopEncoder().ReadSettings(xmlElement);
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
            StepperVelocityProfile().WriteSettings(xmlElement);
            Calibration().WriteSettings(xmlElement);
            if (PIDLoopEncoder() != null) PIDLoopEncoder().WriteSettings(xmlElement);
        }
        catch (Exception Tracked)
        { EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: ", Tracked); }
    }

    internal override void ReadOverrideSettings(XmlElement xmlElement)
    {
        try
        {
            base.ReadOverrideSettings(xmlElement);
            StepperVelocityProfile().ReadOverrideSettings(xmlElement);
            Calibration().ReadOverrideSettings(xmlElement);
            if (PIDLoopEncoder() != null) PIDLoopEncoder().ReadOverrideSettings(xmlElement);
        }
        catch (Exception Tracked)
        { EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadOverrideSettings failed: ", Tracked); }
    }

    internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
    {
        try
        {
            // Returns without writing anything when the defaults are null or are not a collection
            // of this type.
            KCubeStepperMotorSettingsCollection defaultData = defaultSettings as KCubeStepperMotorSettingsCollection;
            if (defaultData == null)
            {
                return;
            }
            base.WriteOverrideSettings(xmlElement, defaultSettings);
            StepperVelocityProfile().WriteOverrideSettings(xmlElement, defaultData.StepperVelocityProfile());
            Calibration().WriteOverrideSettings(xmlElement, defaultData.Calibration());
            // Only this collection's PID section is checked for null; the matching default section
            // is passed on as found.
            if (PIDLoopEncoder() != null) PIDLoopEncoder().WriteOverrideSettings(xmlElement, defaultData.PIDLoopEncoder());
        }
        catch (Exception Tracked)
        { EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteOverrideSettings failed: ", Tracked); }
    }

    public override void Merge(DeviceSettings deviceSettings, DeviceSettingsUseOptionType mergeOption, MergeMode mergeMode)
    {
        // The caller's mode is used only for this base merge; each section below is merged with
        // MergeLoadedSettings.
        base.Merge(deviceSettings, mergeOption, mergeMode);

        MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PhysicalSettings, MergeMode.MergeLoadedSettings);
        MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PIDEncoderSettings, MergeMode.MergeLoadedSettings);
        MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.StepperVelocityProfileSetting, MergeMode.MergeLoadedSettings);
        MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.CalibrationData, MergeMode.MergeLoadedSettings);
        MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.EncoderSettings, MergeMode.MergeLoadedSettings);
    }

    public ThorlabsMotorPhysicalSettings ThorlabsMotorPhysical()
    {
        return GetSettings(DeviceSettingsSectionIDs.PhysicalSettings) as ThorlabsMotorPhysicalSettings;
    }

    public PIDLoopEncoderSettings PIDLoopEncoder()
    {
        return GetSettings(DeviceSettingsSectionIDs.PIDEncoderSettings) as PIDLoopEncoderSettings;
    }

    public StepperVelocityProfileSettings StepperVelocityProfile()
    {
        return GetSettings(DeviceSettingsSectionIDs.StepperVelocityProfileSetting) as StepperVelocityProfileSettings;
    }

    /// <summary>
    /// The constructor adds no JoystickSettings section, so this returns null unless the collection
    /// holds one by some other route. The as cast never throws on a missing or mistyped section.
    /// </summary>
    public JoystickSettings Joystick()
    {
        return GetSettings(DeviceSettingsSectionIDs.JoystickSettings) as JoystickSettings;
    }

    public CalibrationSettings Calibration()
    {
        return GetSettings(DeviceSettingsSectionIDs.CalibrationData) as CalibrationSettings;
    }
}
}
