/*
 * Defines two file-only settings sections for a TEC device, a current limit and a jog step size,
 * each keeping its value in a one-field struct. Both classes follow the same pattern: the
 * constructors set _defaults and take _data from those defaults or from a source, Copy and Clone
 * move the struct between instances, and ReadSettings and WriteSettings map the field to one XML
 * value inside a child element named after the section. Compare and ResetSettings work on the
 * whole struct against the defaults.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Common;


namespace Thorlabs.MotionControl.PrivateInternal.TEC
{
  /// <summary>
  /// Settings for TEC Device.
  /// </summary>
  public class CurrentLimitSetting : StdDeviceSettings<CurrentLimitSetting.CurrentLimitSettingData>
  {
    #region Data

    /// <summary>
    /// Value type, so each assignment copies MaxCurrent.
    /// </summary>
    public struct CurrentLimitSettingData
    {
      /// <summary>
      /// Stored as short, so values are limited to -32768 through 32767.
      /// </summary>
      public short MaxCurrent;
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Fixes the TECCurrentLimitSetting ID, OnlyUseFileSettings and the XML name
    /// CurrentLimitSetting, and defaults MaxCurrent to 1000.
    /// </summary>
    internal CurrentLimitSetting()
      : base(DeviceSettingsSectionIDs.TECCurrentLimitSetting,
      DeviceSettingsUseType.OnlyUseFileSettings,
      "CurrentLimitSetting",
      ReadWriteOptions.All)
    {
      _defaults = new CurrentLimitSettingData
      {
        MaxCurrent = 1000
      };
      
      _data = _defaults;
    }

    /// <summary>
    /// Rebuilds the 1000 default and takes only the current value from source.
    /// </summary>
    internal CurrentLimitSetting(CurrentLimitSetting source)
      : base(DeviceSettingsSectionIDs.TECCurrentLimitSetting,
      DeviceSettingsUseType.OnlyUseFileSettings,
      "CurrentLimitSetting",
      ReadWriteOptions.All)
    {
      _defaults = new CurrentLimitSettingData
      {
        MaxCurrent = 1000
      };

      _data = source._data;
    }

    internal override void Copy(DeviceSettingsSectionBase source)
    {
      // A source of another type gives null and leaves _data unchanged.
      CurrentLimitSetting settings = source as CurrentLimitSetting;

      if (settings != null)
        _data = settings._data;
    }

    internal override DeviceSettingsSectionBase Clone()
    {
      return new CurrentLimitSetting(this);
    }

    #endregion

    public short MaxCurrent
    {
      get { return _data.MaxCurrent; }
      set { _data.MaxCurrent = value; }
    }

    /// <summary>
    /// Log the settings.
    /// </summary>
    /// <param name="logCollection">The log collection.</param>
    /// <param name="overload">if set to <c>true</c> log all the settings, 
    /// otherwise only log the major settings (intended to be common to all devices within a group).</param>
    public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
    {
      if (!overload)
      {
        // Logged under MaximumCurrent, the same name as the XML value, not the property name.
        logCollection.AddOrReplace("MaximumCurrent", MaxCurrent);
      }
    }

    protected internal override bool ReadSettings(XmlElement xmlElement, ref CurrentLimitSettingData data, CurrentLimitSettingData defaults, bool overrideSettings)
    {
      XmlElement childElement = xmlElement.GetChildElement(Name);

      if (childElement != null)
      {
        // The XML name MaximumCurrent differs from the property name MaxCurrent; ReadValue is
        // given the default, 1000 as set here, as its fallback argument.
        data.MaxCurrent = ReadValue(childElement, "MaximumCurrent", defaults.MaxCurrent);

        return true;
      }
      // Returning false leaves data exactly as passed in.
      return false;
    }

    protected internal override void WriteSettings(XmlElement xmlElement, CurrentLimitSettingData data, CurrentLimitSettingData defaults, bool overrideSettings)
    {
      XmlElement childElement = xmlElement.GetChildElement(Name, true);

      if (childElement != null)
      {
        WriteValue(childElement, "MaximumCurrent", data.MaxCurrent, defaults.MaxCurrent);
      }
    }

    protected internal override void ResetSettings()
    {
      _data = _defaults;
    }

    protected internal override bool Compare(CurrentLimitSettingData data, CurrentLimitSettingData defaults)
    {
      // With one field, this is true only when MaxCurrent equals the defaults value, 1000 with the
      // defaults set here.
      return data.Equals(defaults);
    }
  }

  /// <summary>
  /// Control Settings for TEC device.
  /// </summary>
  public class ControlSettings : StdDeviceSettings<ControlSettings.ControlSettingsData>
  {
    #region Data

    public struct ControlSettingsData
    {
      /// <summary>
      /// decimal keeps a step such as 0.1 exact, where a binary floating type would not.
      /// </summary>
      public decimal JogStepSize;
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Uses the TECControlSettings ID and XML name ControlSettings, with a 0.1 default step.
    /// </summary>
    internal ControlSettings()
      : base(DeviceSettingsSectionIDs.TECControlSettings,
      DeviceSettingsUseType.OnlyUseFileSettings,
      "ControlSettings",
      ReadWriteOptions.All)
    {
      _defaults = new ControlSettingsData
      {
        JogStepSize = 0.1M
      };

      _data = _defaults;
    }

    internal ControlSettings(ControlSettings source)
      : base(DeviceSettingsSectionIDs.TECControlSettings,
      DeviceSettingsUseType.OnlyUseFileSettings,
      "ControlSettings",
      ReadWriteOptions.All)
    {
      _defaults = new ControlSettingsData
      {
        JogStepSize = 0.1M
      };
  
      // Only the current step size comes from source; the default is rebuilt as 0.1.
      _data = source._data;
    }

    internal override void Copy(DeviceSettingsSectionBase source)
    {
      ControlSettings settings = source as ControlSettings;

      if (settings != null)
        _data = settings._data;
    }

    internal override DeviceSettingsSectionBase Clone()
    {
      return new ControlSettings(this);
    }

    #endregion

    public decimal JogStepSize
    {
      get { return _data.JogStepSize; }
      set { _data.JogStepSize = value; }
    }

    /// <summary>
    /// Log the settings.
    /// </summary>
    /// <param name="logCollection">The log collection.</param>
    /// <param name="overload">if set to <c>true</c> log all the settings, 
    /// otherwise only log the major settings (intended to be common to all devices within a group).</param>
    public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
    {
      if (!overload)
      {
        logCollection.AddOrReplace("ControlStepSize", JogStepSize);
      }
    }

    protected internal override bool ReadSettings(XmlElement xmlElement, ref ControlSettingsData data, ControlSettingsData defaults, bool overrideSettings)
    {
      XmlElement childElement = xmlElement.GetChildElement(Name);

      if (childElement != null)
      {
        // Read from the ControlStepSize value, not a JogStepSize one, with the 0.1 default passed
        // as fallback.
        data.JogStepSize = ReadValue(childElement, "ControlStepSize", defaults.JogStepSize);

        return true;
      }
      return false;
    }

    protected internal override void WriteSettings(XmlElement xmlElement, ControlSettingsData data, ControlSettingsData defaults, bool overrideSettings)
    {
      XmlElement childElement = xmlElement.GetChildElement(Name, true);

      if (childElement != null)
      {
        // Written under the same ControlStepSize name, so output from WriteSettings reads back
        // through ReadSettings into JogStepSize.
        WriteValue(childElement, "ControlStepSize", data.JogStepSize, defaults.JogStepSize);
      }
    }

    protected internal override void ResetSettings()
    {
      _data = _defaults;
    }
    
    protected internal override bool Compare(ControlSettingsData data, ControlSettingsData defaults)
    {
      // Single-field equality, so true when JogStepSize numerically equals the default, for
      // example 0.1.
      return data.Equals(defaults);
    }
  }
}
