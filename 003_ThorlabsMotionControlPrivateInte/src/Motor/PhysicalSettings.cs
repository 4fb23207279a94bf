/*
 * Defines the physical limits and unit settings shared by motor settings sections, kept in one
 * struct, _baseData, beside a struct of built-in defaults, _baseDefaults. This abstract class owns
 * those two fields itself. Its ReadSettings, WriteSettings and Compare are plain methods that take
 * the records to work on as arguments. Reading derives two values instead of storing them: the
 * continuous-velocity restriction comes from whether a positive MaxContinuousVel is present, and
 * RealUnits comes from the travel mode. WriteOverrideSettings uses Compare to choose between
 * writing the section and deleting its XML element.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
  using Thorlabs.MotionControl.PrivateInternal.Internal;
  using System.Xml;

  using Thorlabs.MotionControl.Tools.Common;
  using System.Collections.Generic;

  /// <summary>
  /// Basic Settings for all devices derived from BasicMotor
  /// </summary>
  public abstract class PhysicalSettings : DeviceSettingsSectionBase
  {
    #region ---------- structures ------------

    /// <summary>
    /// Definitions for Motor Travel Direction Sense.
    /// </summary>
    public enum MOT_DirectionSense : short
    {
      MOT_Normal = 0x0000,
      MOT_Backwards = 0x0001
    }

    /// <summary>
    /// Definitions for Motor Travel Modes.
    /// </summary>
    public enum MOT_TravelModes : int
    {
      /// <summary>
      /// Uses int as the underlying type, while MOT_DirectionSense uses short. ReadSettings maps
      /// MOT_Linear to mm, and every other value, including MOT_TravelModeUndefined, to the degree
      /// sign.
      /// </summary>
      MOT_TravelModeUndefined = 0x0000,
      MOT_Linear = 0x0001,
      MOT_Rotational = 0x0002
    }

    /// <summary>
    /// Basic Settings for all devices derived from BasicMotor
    /// </summary>
    public struct PhysicalSettingsData
    {
      public bool UseDeviceUnits;
      public MOT_TravelModes TravelMode;
      public MOT_DirectionSense DirSense;

      public decimal MinPos;
      public decimal MaxPos;

      public decimal MaxAccn;
      public decimal MaxVel;
      /// <summary>
      /// When RestrictedContinuousVel is false, ReadSettings sets this equal to MaxVel and
      /// WriteSettings stores 0 in its place.
      /// </summary>
      public decimal MaxContinuousVel;
      public bool RestrictedContinuousVel;
      /// <summary>
      /// MaxDccn has a default and a property, but the read, write and log methods below do not
      /// touch it, so ReadSettings leaves its current value in data.
      /// </summary>
      public decimal MaxDccn;

      public decimal MMToRealFactor;
      /// <summary>
      /// RealUnits is not stored in XML: ReadSettings sets it from TravelMode and WriteSettings
      /// omits it.
      /// </summary>
      public string RealUnits;

      public int DisplayDP;
    }
    #endregion

    #region --------- field members ----------

    /// <summary>
    /// Holds the live values; every property below reads and changes it, and Copy, ResetSettings
    /// and the copy constructor replace it wholesale.
    /// </summary>
    protected PhysicalSettingsData _baseData;
    /// <summary>
    /// Set only in the constructors; ResetSettings copies it into _baseData.
    /// </summary>
    protected PhysicalSettingsData _baseDefaults;
    #endregion

    #region --------- construction ----------

    /// <summary>
    ///
    /// </summary>
    /// <param name="name"></param>
    /// <param name="useType"></param>
    internal PhysicalSettings(string name, DeviceSettingsUseType useType) :
      base(DeviceSettingsSectionIDs.PhysicalSettings, useType, name)
    {
      // MinPos and MaxPos both default to zero. MaxContinuousVel defaults to the MaxVel value of
      // 10 with RestrictedContinuousVel false, which matches what ReadSettings produces when no
      // continuous limit is stored. The use type and name come from the caller; the section ID is
      // always PhysicalSettings.
      _baseDefaults.MaxVel = 10.0m;
      _baseDefaults.MaxAccn = 10.0m;
      _baseDefaults.MaxContinuousVel = 10.0m;
      _baseDefaults.RestrictedContinuousVel = false;
      _baseDefaults.MaxDccn = 10.0m;
      _baseDefaults.DirSense = MOT_DirectionSense.MOT_Normal;
      _baseDefaults.TravelMode = MOT_TravelModes.MOT_Linear;
      _baseDefaults.MinPos = 0.0m;
      _baseDefaults.MaxPos = 0.0m;
      _baseDefaults.MMToRealFactor = 1.0m;
      _baseDefaults.RealUnits = "mm";
      _baseDefaults.UseDeviceUnits = false;
      _baseDefaults.DisplayDP = -1;

      _baseData = _baseDefaults;
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="source"></param>
    internal PhysicalSettings(PhysicalSettings source) :
      base(DeviceSettingsSectionIDs.PhysicalSettings, source.UseType, source.Name)
    {
      // The use type and name come from source and the defaults are rebuilt locally. Only the live
      // record is copied, by struct assignment, so later edits to one instance's fields do not
      // show up in the other.
      _baseDefaults.MaxVel = 10.0m;
      _baseDefaults.MaxAccn = 10.0m;
      _baseDefaults.MaxContinuousVel = 10.0m;
      _baseDefaults.RestrictedContinuousVel = false;
      _baseDefaults.MaxDccn = 10.0m;
      _baseDefaults.DirSense = MOT_DirectionSense.MOT_Normal;
      _baseDefaults.TravelMode = MOT_TravelModes.MOT_Linear;
      _baseDefaults.MinPos = 0.0m;
      _baseDefaults.MaxPos = 0.0m;
      _baseDefaults.MMToRealFactor = 1.0m;
      _baseDefaults.RealUnits = "mm";
      _baseDefaults.UseDeviceUnits = false;
      _baseDefaults.DisplayDP = -1;

      _baseData = source._baseData;
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="source"></param>
    internal override void Copy(DeviceSettingsSectionBase source)
    {
      // Ignores null and any source that is not PhysicalSettings. Only _baseData is replaced; the
      // use type and name stay as they were.
      PhysicalSettings settings = source as PhysicalSettings;
      if (settings != null)
      {
        _baseData = settings._baseData;
      }
    }
    #endregion

    #region --------- properties ------------

    public bool UseDeviceUnits
    {
      get
      {
        return _baseData.UseDeviceUnits;
      }

      set
      {
        _baseData.UseDeviceUnits = value;
      }
    }

    public MOT_TravelModes TravelMode
    {
      get
      {
        return _baseData.TravelMode;
      }

      set
      {
        _baseData.TravelMode = value;
      }
    }

    public MOT_DirectionSense DirSense
    {
      get
      {
        return _baseData.DirSense;
      }

      set
      {
        _baseData.DirSense = value;
      }
    }

    public decimal MinPos
    {
      get
      {
        return _baseData.MinPos;
      }

      set
      {
        _baseData.MinPos = value;
      }
    }

    public decimal MaxPos
    {
      get
      {
        return _baseData.MaxPos;
      }

      set
      {
        _baseData.MaxPos = value;
      }
    }

    public decimal MaxAccn
    {
      get
      {
        return _baseData.MaxAccn;
      }

      set
      {
        _baseData.MaxAccn = value;
      }
    }

    public decimal MaxVel
    {
      get
      {
        return _baseData.MaxVel;
      }

      set
      {
        _baseData.MaxVel = value;
      }
    }

    public decimal MaxContinuousVel
    {
      get
      {
        return _baseData.MaxContinuousVel;
      }

      set
      {
        _baseData.MaxContinuousVel = value;
      }
    }

    /// <summary>
    /// Setting this flag does not change MaxContinuousVel by itself; WriteSettings uses it to
    /// decide whether MaxContinuousVel or 0 is stored.
    /// </summary>
    public bool RestrictedContinuousVel
    {
      get
      {
        return _baseData.RestrictedContinuousVel;
      }

      set
      {
        _baseData.RestrictedContinuousVel = value;
      }
    }

    public decimal MaxDccn
    {
      get
      {
        return _baseData.MaxDccn;
      }

      set
      {
        _baseData.MaxDccn = value;
      }
    }

    public decimal MMToRealFactor
    {
      get
      {
        return _baseData.MMToRealFactor;
      }

      set
      {
        _baseData.MMToRealFactor = value;
      }
    }

    public string RealUnits
    {
      get
      {
        return _baseData.RealUnits;
      }

      set
      {
        _baseData.RealUnits = value;
      }
    }

    public int DisplayDP
    {
      get
      {
        return _baseData.DisplayDP;
      }

      set
      {
        _baseData.DisplayDP = value;
      }
    }
    #endregion

    #region ---------- methods ------------

    /// <summary>
    /// Log Settings (will be called by derived classes to introduce their settings into logging)
    /// </summary>
    /// <param name="logCollection">the current content of the log section</param>
    /// <param name="overload">true if the maximum number of log entries are reached</param>
    public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
    {
      // Nothing is logged under overload. TravelMode goes under the key Units and MMToRealFactor
      // under Factor, matching the XML names. MaxContinuousVel appears only when the restriction
      // is on, and MaxDccn is not logged.
      if (!overload)
      {
        logCollection.AddOrReplace("UseDeviceUnits", _baseData.UseDeviceUnits);
        logCollection.AddOrReplace("Units", _baseData.TravelMode);
        logCollection.AddOrReplace("DirSense", _baseData.DirSense);
        logCollection.AddOrReplace("MinPos", _baseData.MinPos);
        logCollection.AddOrReplace("MaxPos", _baseData.MaxPos);
        logCollection.AddOrReplace("MaxAccn", _baseData.MaxAccn);
        logCollection.AddOrReplace("MaxVel", _baseData.MaxVel);
        if (_baseData.RestrictedContinuousVel)
        {
          logCollection.AddOrReplace("MaxContinuousVel", _baseData.MaxContinuousVel);
        }
        logCollection.AddOrReplace("Factor", _baseData.MMToRealFactor);
        logCollection.AddOrReplace("UnitsTxt", _baseData.RealUnits);
        logCollection.AddOrReplace("DisplayDP", _baseData.DisplayDP);
      }
    }

    /// <summary>
    /// Physical settings Read method.
    /// </summary>
    /// <param name="xmlElement"></param>
    /// <param name="data"></param>
    /// <param name="defaults"></param>
    protected internal bool ReadSettings(XmlElement xmlElement, ref PhysicalSettingsData data, PhysicalSettingsData defaults)
    {
      // Returns false with data unchanged when no child element named Name comes back. Otherwise
      // every field except MaxDccn is assigned and true is returned.
      XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);
      if (element != null)
      {
        data.TravelMode = ReadValue(element, "Units", defaults.TravelMode);
        data.DirSense = ReadValue(element, "DirSense", defaults.DirSense);
        data.MinPos = ReadValue(element, "MinPos", defaults.MinPos);
        data.MaxPos = ReadValue(element, "MaxPos", defaults.MaxPos);
        data.MaxAccn = ReadValue(element, "MaxAccn", defaults.MaxAccn);
        data.MaxVel = ReadValue(element, "MaxVel", defaults.MaxVel);
        // The continuous limit is read with zero, not the default, as fallback, so a missing or
        // non-positive entry can be told apart. With MaxVel 10 and a stored value of 4, the result
        // is 4 and restricted; with no entry, 0 or -1, it is 10 and unrestricted. MaxVel must
        // already be read at this point.
        decimal contVel = ReadValue(element, "MaxContinuousVel", decimal.Zero);
        data.MaxContinuousVel = (contVel > decimal.Zero) ? contVel : data.MaxVel;
        data.RestrictedContinuousVel = (contVel > decimal.Zero);

        data.UseDeviceUnits = ReadValue(element, "UseDeviceUnits", defaults.UseDeviceUnits);
        data.MMToRealFactor = ReadValue(element, "Factor", defaults.MMToRealFactor);
        // RealUnits follows TravelMode instead of the file, so MOT_Rotational and
        // MOT_TravelModeUndefined both give the degree sign.
        data.RealUnits = (data.TravelMode == MOT_TravelModes.MOT_Linear) ? "mm" : "°";
        data.DisplayDP = ReadValue(element, "DisplayDP", defaults.DisplayDP);

        return true;
      }
      return false;
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="xmlElement"></param>
    /// <param name="data"></param>
    /// <param name="defaults"></param>
    protected internal void WriteSettings(XmlElement xmlElement, PhysicalSettingsData data, PhysicalSettingsData defaults)
    {
      // Writes each stored field beside its default with the trailing argument 4; RealUnits and
      // MaxDccn are not written.
      XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
      if (element != null)
      {
        WriteValue(element, "Units", data.TravelMode, defaults.TravelMode, 4);
        WriteValue(element, "DirSense", data.DirSense, defaults.DirSense, 4);
        WriteValue(element, "MinPos", data.MinPos, defaults.MinPos, 4);
        WriteValue(element, "MaxPos", data.MaxPos, defaults.MaxPos, 4);
        WriteValue(element, "MaxAccn", data.MaxAccn, defaults.MaxAccn, 4);
        WriteValue(element, "MaxVel", data.MaxVel, defaults.MaxVel, 4);
        // Writes 0 when unrestricted, the value ReadSettings treats as no restriction, so a round
        // trip keeps the flag. Restricted with 4 writes 4 and reads back as restricted 4;
        // unrestricted writes 0 and reads back as MaxVel. The default is mapped the same way,
        // giving 0 for the built-in defaults.
        WriteValue(element, "MaxContinuousVel", data.RestrictedContinuousVel ? data.MaxContinuousVel : 0.0m, defaults.RestrictedContinuousVel ? defaults.MaxContinuousVel : 0.0m, 4);
        WriteValue(element, "UseDeviceUnits", data.UseDeviceUnits, defaults.UseDeviceUnits, 4);
        WriteValue(element, "Factor", data.MMToRealFactor, defaults.MMToRealFactor, 4);
        WriteValue(element, "DisplayDP", data.DisplayDP, defaults.DisplayDP, 4);
      }
    }

    protected internal bool ReadOverrideSettings(XmlElement xmlElement, ref PhysicalSettingsData data, PhysicalSettingsData defaults)
    {
      // Delegates straight to ReadSettings, with no separate handling for override data.
      return ReadSettings(xmlElement, ref data, defaults);
    }

    protected internal void WriteOverrideSettings(XmlElement xmlElement, PhysicalSettingsData data, PhysicalSettingsData defaults)
    {
      // When data equals defaults in every field, the child element named Name is deleted rather
      // than written, so an override matching the defaults leaves no XML entry. Any difference
      // writes the full section through WriteSettings.
      if (Compare(data, defaults) == false)
      {
        WriteSettings(xmlElement, data, defaults);
      }
      else
      {
        XmlUtilities.DeleteChild(xmlElement, Name);
      }
    }

    /// <summary>
    ///
    /// </summary>
    protected internal virtual void ResetSettings()
    {
      // This base version copies the constructor defaults into _baseData by struct assignment.
      _baseData = _baseDefaults;
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="data"></param>
    /// <param name="defaults"></param>
    protected internal bool Compare(PhysicalSettingsData data, PhysicalSettingsData defaults)
    {
      // Struct Equals compares every field, including RealUnits and MaxDccn, so two records that
      // differ only in fields that are never written still compare unequal.
      return data.Equals(defaults);
    }
    #endregion

    #region ///////// helper methods //////////
    /// <summary>
    /// Returns a copy of the live record; changes to the copy do not reach this instance.
    /// </summary>
    internal PhysicalSettingsData Data()
    {
      return _baseData;
    }
    #endregion
  }
}
