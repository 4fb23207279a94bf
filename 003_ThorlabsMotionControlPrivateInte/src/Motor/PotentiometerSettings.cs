/*
 * Holds four potentiometer window values paired with four velocities, plus an FPControls flag, as
 * one struct with a matching struct of defaults. Index-based accessors map zero-based indices 0 to
 * 3 onto the fields numbered 1 to 4 and throw for anything else. The XML and log names for the
 * windows are shifted by one from the field names: PotWnd1 is stored as PotZeroWnd, and PotWnd2 to
 * PotWnd4 as PotWnd1 to PotWnd3. The velocities keep matching names. Copy, Clone and the copy
 * constructor transfer the whole record by struct assignment.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
  using Thorlabs.MotionControl.PrivateInternal.Internal;
  using System;
  using System.Collections.Generic;
  using System.Xml;

  using Thorlabs.MotionControl.Tools.Common;

  /// <summary>
  /// Settings for Potentiometer Controls
  /// </summary>
  public class PotentiometerSettings : StdDeviceSettings<PotentiometerSettings.PotentiometerSettingsData>
  {
    #region ---------- structures ------------

    /// <summary>
    /// Settings for Potentiometer Controls
    /// </summary>
    public struct PotentiometerSettingsData
    {
      /// <summary>
      /// FPControls is the only field exposed as a property; the windows and velocities are reached
      /// through GetWnd, SetWnd, GetVelocity and SetVelocity.
      /// </summary>
      public bool FPControls;

      /// <summary>
      /// Stored under PotZeroWnd in XML and in the log; each window field number runs one above its
      /// stored name.
      /// </summary>
      public int PotWnd1;
      public int PotWnd2;
      public int PotWnd3;
      public int PotWnd4;

      public decimal PotVel1;
      public decimal PotVel2;
      public decimal PotVel3;
      public decimal PotVel4;
    }
    #endregion

    #region --------- construction ----------

    /// <summary>
    ///
    /// </summary>
    internal PotentiometerSettings() :
      base(DeviceSettingsSectionIDs.PotentiometerSettings, DeviceSettingsUseType.UseEitherSettings, "Potentiometer", ReadWriteOptions.All)
    {
      // The defaults pair rising windows with rising velocities: 20 with 0.2, 50 with 0.3, 80 with
      // 0.4 and 100 with 0.5. The base receives UseEitherSettings, unlike the PID section's
      // OnlyUseFileSettings.
      _defaults.FPControls = false;

      _defaults.PotWnd1 = 20;
      _defaults.PotVel1 = 0.2m;
      _defaults.PotWnd2 = 50;
      _defaults.PotVel2 = 0.3m;
      _defaults.PotWnd3 = 80;
      _defaults.PotVel3 = 0.4m;
      _defaults.PotWnd4 = 100;
      _defaults.PotVel4 = 0.5m;

      _data = _defaults;
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="source"></param>
    internal PotentiometerSettings(PotentiometerSettings source) :
      base(DeviceSettingsSectionIDs.PotentiometerSettings, DeviceSettingsUseType.UseEitherSettings, "Potentiometer", ReadWriteOptions.All)
    {
      // The defaults are rebuilt here and only the live record is copied from source. As a struct
      // of value fields it is duplicated, so the two instances change independently.
      _defaults.FPControls = false;

      _defaults.PotWnd1 = 20;
      _defaults.PotVel1 = 0.2m;
      _defaults.PotWnd2 = 50;
      _defaults.PotVel2 = 0.3m;
      _defaults.PotWnd3 = 80;
      _defaults.PotVel3 = 0.4m;
      _defaults.PotWnd4 = 100;
      _defaults.PotVel4 = 0.5m;

      _data = source._data;
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="source"></param>
    internal override void Copy(DeviceSettingsSectionBase source)
    {
      // A null or differently typed source yields null from the as-cast and leaves this instance
      // unchanged.
      PotentiometerSettings settings = source as PotentiometerSettings;
      if (settings != null)
      {
        _data = settings._data;
      }
    }

    /// <summary>
    ///
    /// </summary>
    /// <returns></returns>
    internal override DeviceSettingsSectionBase Clone()
    {
      // The copy constructor gives the clone fresh defaults and a copy of this instance's live
      // record.
      return new PotentiometerSettings(this);
    }
    #endregion

    #region --------- properties ------------

    public bool FPControls
    {
      get
      {
        return _data.FPControls;
      }

      set
      {
        _data.FPControls = value;
      }
    }
    #endregion

    #region ---------- methods ------------

    /// <summary>
    ///
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public int GetWnd(int index)
    {
      // The index is zero-based: GetWnd(0) returns PotWnd1, default 20, and GetWnd(3) returns
      // PotWnd4, default 100. Any other index, including a negative one, falls out of the switch
      // and throws IndexOutOfRangeException.
      switch (index)
      {
        case 0: return _data.PotWnd1;
        case 1: return _data.PotWnd2;
        case 2: return _data.PotWnd3;
        case 3: return _data.PotWnd4;
      }
      throw new IndexOutOfRangeException();
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="index"></param>
    public void SetWnd(int index, int value)
    {
      // Uses the same zero-based mapping as GetWnd; an index outside 0 to 3 throws before any
      // field changes.
      switch (index)
      {
        case 0: _data.PotWnd1 = value; break;
        case 1: _data.PotWnd2 = value; break;
        case 2: _data.PotWnd3 = value; break;
        case 3: _data.PotWnd4 = value; break;
        default: throw new IndexOutOfRangeException();
      }
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public decimal GetVelocity(int index)
    {
      // GetVelocity(1) returns PotVel2, default 0.3; an out-of-range index throws, as in GetWnd.
      switch (index)
      {
        case 0: return _data.PotVel1;
        case 1: return _data.PotVel2;
        case 2: return _data.PotVel3;
        case 3: return _data.PotVel4;
      }
      throw new IndexOutOfRangeException();
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="index"></param>
    public void SetVelocity(int index, decimal value)
    {
      // Uses the same index mapping as GetVelocity and throws on anything outside 0 to 3 without
      // changing data.
      switch (index)
      {
        case 0: _data.PotVel1 = value; break;
        case 1: _data.PotVel2 = value; break;
        case 2: _data.PotVel3 = value; break;
        case 3: _data.PotVel4 = value; break;
        default: throw new IndexOutOfRangeException();
      }
    }

    /// <summary>
    /// Log Settings (will be called by derived classes to introduce their settings into logging)
    /// </summary>
    /// <param name="logCollection">the current content of the log section</param>
    /// <param name="overload">true if the maximum number of log entries are reached</param>
    public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
    {
      // Logs nothing under overload. Otherwise it uses the same shifted window keys as the XML, so
      // the log entry PotWnd1 holds the second window, the field PotWnd2.
      if (!overload)
      {
        logCollection.AddOrReplace("FPControls", _data.FPControls);
        logCollection.AddOrReplace("PotZeroWnd", _data.PotWnd1);
        logCollection.AddOrReplace("PotVel1", _data.PotVel1);
        logCollection.AddOrReplace("PotWnd1", _data.PotWnd2);
        logCollection.AddOrReplace("PotVel2", _data.PotVel2);
        logCollection.AddOrReplace("PotWnd2", _data.PotWnd3);
        logCollection.AddOrReplace("PotVel3", _data.PotVel3);
        logCollection.AddOrReplace("PotWnd3", _data.PotWnd4);
        logCollection.AddOrReplace("PotVel4", _data.PotVel4);
      }
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="xmlElement"></param>
    /// <param name="data"></param>
    /// <param name="defaults"></param>
    /// <param name="overrideSettings"></param>
    protected internal override bool ReadSettings(XmlElement xmlElement, ref PotentiometerSettingsData data, PotentiometerSettingsData defaults, bool overrideSettings = false)
    {
      // Returns false with data unchanged when the element is absent. Unlike the PID section, data
      // is not reset to the defaults first, but every field is assigned below, so the result does
      // not depend on its earlier contents.
      XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);
      if (element != null)
      {
        data.FPControls = ReadValue(element, "FPControls", defaults.FPControls);

        // Window names are shifted down by one from the fields: PotZeroWnd fills PotWnd1, PotWnd1
        // fills PotWnd2, and so on, while velocity names match their fields. Any change to these
        // names must be made in WriteSettings and LogSettings as well.
        data.PotWnd1 = ReadValue(element, "PotZeroWnd", defaults.PotWnd1);
        data.PotVel1 = ReadValue(element, "PotVel1", defaults.PotVel1);
        data.PotWnd2 = ReadValue(element, "PotWnd1", defaults.PotWnd2);
        data.PotVel2 = ReadValue(element, "PotVel2", defaults.PotVel2);
        data.PotWnd3 = ReadValue(element, "PotWnd2", defaults.PotWnd3);
        data.PotVel3 = ReadValue(element, "PotVel3", defaults.PotVel3);
        data.PotWnd4 = ReadValue(element, "PotWnd3", defaults.PotWnd4);
        data.PotVel4 = ReadValue(element, "PotVel4", defaults.PotVel4);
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
    /// <param name="overrideSettings"></param>
    protected internal override void WriteSettings(XmlElement xmlElement, PotentiometerSettingsData data, PotentiometerSettingsData defaults, bool overrideSettings = false)
    {
      XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
      if (element != null)
      {
        // Writes the nine values under the same shifted window names that ReadSettings expects,
        // each beside its default and the trailing argument 4.
        WriteValue(element, "FPControls", data.FPControls, defaults.FPControls, 4);

        WriteValue(element, "PotZeroWnd", data.PotWnd1, defaults.PotWnd1, 4);
        WriteValue(element, "PotVel1", data.PotVel1, defaults.PotVel1, 4);
        WriteValue(element, "PotWnd1", data.PotWnd2, defaults.PotWnd2, 4);
        WriteValue(element, "PotVel2", data.PotVel2, defaults.PotVel2, 4);
        WriteValue(element, "PotWnd2", data.PotWnd3, defaults.PotWnd3, 4);
        WriteValue(element, "PotVel3", data.PotVel3, defaults.PotVel3, 4);
        WriteValue(element, "PotWnd3", data.PotWnd4, defaults.PotWnd4, 4);
        WriteValue(element, "PotVel4", data.PotVel4, defaults.PotVel4, 4);
      }
    }

    /// <summary>
    ///
    /// </summary>
    protected internal override void ResetSettings()
    {
      // Copies the constructor defaults back into the live record by struct assignment.
      _data = _defaults;
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="data"></param>
    /// <param name="defaults"></param>
    protected internal override bool Compare(PotentiometerSettingsData data, PotentiometerSettingsData defaults)
    {
      // Returns true only when all nine fields match between the two records passed in.
      return data.Equals(defaults);
    }
    #endregion

    #region ///////// helper methods //////////
    /// <summary>
    /// Returns a struct copy; editing it leaves this instance's record unchanged.
    /// </summary>
    internal PotentiometerSettingsData Data()
    {
      return _data;
    }
    #endregion
  }
}
