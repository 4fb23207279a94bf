/*
 * Holds the PID loop encoder parameters for a motor as one value-type record, alongside a second
 * record of built-in defaults. It moves that record between XML settings, a log dictionary and
 * other instances of the same section. The encoder calibration coefficient acts as a gate:
 * ReadSettings, WriteSettings and LogSettings always handle it, but handle the loop mode, the
 * three gains, the output limit and the tolerance only when it is non-zero. Because the defaults
 * set the coefficient to zero, a section still holding its defaults reads, writes and logs just
 * that one value. Copy, Clone and the copy constructor all transfer the whole record by
 * assignment.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
  using Thorlabs.MotionControl.PrivateInternal.Internal;
  using System.Collections.Generic;
  using System.Xml;

  using Thorlabs.MotionControl.Tools.Common;

  /// <summary>
  /// Settings for PID Loop encoders
  /// </summary>
  public class PIDLoopEncoderSettings : StdDeviceSettings<PIDLoopEncoderSettings.PIDLoopEncoderSettingsData>
  {
    #region ---------- structures ------------

    /// <summary>
    /// Open/Closed Mode
    /// used by TIM
    /// </summary>
    public enum MOT_PID_LoopMode : short
    {
      /// <summary>
      /// The underlying type is short; both constructors default to MOT_PIDOpenLoopMode, not to the
      /// disabled value.
      /// </summary>
      MOT_PIDLoopModeDisabled = 0x0000,
      MOT_PIDOpenLoopMode = 0x0001,
      MOT_PIDClosedLoopMode = 0x0002
    }

    /// <summary>
    /// Settings for PID Loop encoders
    /// </summary>
    public struct PIDLoopEncoderSettingsData
    {
      public MOT_PID_LoopMode LoopMode;
      public int ProportionalGain;
      public int IntegralGain;
      public int DerivativeGain;
      public int PIDOutputLimit;
      public int PIDTolerance;
      /// <summary>
      /// When this is zero, ReadSettings, WriteSettings and LogSettings skip every other field of
      /// this record; zero is also its default.
      /// </summary>
      public decimal EncoderPIDCalibCoeff;
    }
    #endregion

    #region --------- construction ----------

    /// <summary>
    ///
    /// </summary>
    internal PIDLoopEncoderSettings() :
      base(DeviceSettingsSectionIDs.PIDEncoderSettings, DeviceSettingsUseType.OnlyUseFileSettings, "PIDLoopEncoderParams", ReadWriteOptions.All)
    {
      // The base constructor receives the section ID, the OnlyUseFileSettings use type and the
      // string PIDLoopEncoderParams. These defaults are then assigned to the live record, so a new
      // instance starts with _data equal to _defaults.
      _defaults.LoopMode = MOT_PID_LoopMode.MOT_PIDOpenLoopMode;
      _defaults.ProportionalGain = 100000;
      _defaults.IntegralGain = 100000;
      _defaults.DerivativeGain = 100000;
      _defaults.PIDOutputLimit = 10000;
      _defaults.PIDTolerance = 100;
      _defaults.EncoderPIDCalibCoeff = 0.0m;
      _data = _defaults;
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="source"></param>
    internal PIDLoopEncoderSettings(PIDLoopEncoderSettings source) :
      base(DeviceSettingsSectionIDs.PIDEncoderSettings, DeviceSettingsUseType.OnlyUseFileSettings, "PIDLoopEncoderParams", ReadWriteOptions.All)
    {
      // The defaults are rebuilt here rather than taken from source, and only the live record is
      // carried over. The record is a struct of value fields, so the assignment below duplicates
      // it and later edits to either instance do not affect the other.
      _defaults.LoopMode = MOT_PID_LoopMode.MOT_PIDOpenLoopMode;
      _defaults.ProportionalGain = 100000;
      _defaults.IntegralGain = 100000;
      _defaults.DerivativeGain = 100000;
      _defaults.PIDOutputLimit = 10000;
      _defaults.PIDTolerance = 100;
      _defaults.EncoderPIDCalibCoeff = 0.0m;
      _data = source._data;
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="source"></param>
    internal override void Copy(DeviceSettingsSectionBase source)
    {
      // A null source, or one of any other type, makes the as-cast yield null, and the call
      // returns without changing anything.
      PIDLoopEncoderSettings settings = source as PIDLoopEncoderSettings;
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
      return new PIDLoopEncoderSettings(this);
    }
    #endregion

    #region --------- properties ------------

    public MOT_PID_LoopMode LoopMode
    {
      get
      {
        return _data.LoopMode;
      }

      set
      {
        _data.LoopMode = value;
      }
    }

    public int ProportionalGain
    {
      get
      {
        return _data.ProportionalGain;
      }

      set
      {
        _data.ProportionalGain = value;
      }
    }

    public int IntegralGain
    {
      get
      {
        return _data.IntegralGain;
      }

      set
      {
        _data.IntegralGain = value;
      }
    }

    public int DerivativeGain
    {
      get
      {
        return _data.DerivativeGain;
      }

      set
      {
        _data.DerivativeGain = value;
      }
    }

    public int PIDOutputLimit
    {
      get
      {
        return _data.PIDOutputLimit;
      }

      set
      {
        _data.PIDOutputLimit = value;
      }
    }

    public int PIDTolerance
    {
      get
      {
        return _data.PIDTolerance;
      }

      set
      {
        _data.PIDTolerance = value;
      }
    }

    public decimal EncoderPIDCalibCoeff
    {
      get
      {
        return _data.EncoderPIDCalibCoeff;
      }

      set
      {
        _data.EncoderPIDCalibCoeff = value;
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
      // When overload is true nothing is added. Otherwise the coefficient is always logged and the
      // other six values only when it is non-zero: a coefficient of 0.0m adds one entry, while
      // 1.5m adds seven.
      if (!overload)
      {
        logCollection.AddOrReplace("PID Loop Encoder Calibration Coeff", _data.EncoderPIDCalibCoeff);
        if (_data.EncoderPIDCalibCoeff != 0.0m)
        {
          logCollection.AddOrReplace("PID Loop Mode", _data.LoopMode);
          logCollection.AddOrReplace("PID Loop Proportional Gain", _data.ProportionalGain);
          logCollection.AddOrReplace("PID Loop Integral Gain", _data.IntegralGain);
          logCollection.AddOrReplace("PID Loop Derivative Gain", _data.DerivativeGain);
          logCollection.AddOrReplace("PID Loop OutputLimit", _data.PIDOutputLimit);
          logCollection.AddOrReplace("PID Loop Tolerance", _data.PIDTolerance);
        }
      }
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="xmlElement"></param>
    /// <param name="data"></param>
    /// <param name="defaults"></param>
    /// <param name="overrideSettings"></param>
    protected internal override bool ReadSettings(XmlElement xmlElement, ref PIDLoopEncoderSettingsData data, PIDLoopEncoderSettingsData defaults, bool overrideSettings = false)
    {
      // If no matching child element comes back, data is left untouched and false is returned.
      XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);
      if (element != null)
      {
        // Data is reset to the defaults first, so when the coefficient read below is zero the
        // skipped fields hold their defaults rather than earlier values. For example, a file with
        // coefficient 0 and ProportionalGain 500 still yields a gain of 100000.
        data = defaults;
        data.EncoderPIDCalibCoeff = ReadValue(element, "PIDLoopEncoderCoeff", defaults.EncoderPIDCalibCoeff);
        if (data.EncoderPIDCalibCoeff != 0.0m)
        {
          data.LoopMode = ReadValue(element, "PIDLoopMode", defaults.LoopMode);
          data.ProportionalGain = ReadValue(element, "ProportionalGain", defaults.ProportionalGain);
          data.IntegralGain = ReadValue(element, "IntegralGain", defaults.IntegralGain);
          // Only this field passes a second element name, DifferentialGain; WriteSettings writes
          // it under DerivativeGain alone.
          data.DerivativeGain = ReadValue(element, "DerivativeGain", defaults.DerivativeGain, "DifferentialGain");
          data.PIDOutputLimit = ReadValue(element, "PIDOutputLimit", defaults.PIDOutputLimit);
          data.PIDTolerance = ReadValue(element, "PIDTolerance", defaults.PIDTolerance);
        }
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
    protected internal override void WriteSettings(XmlElement xmlElement, PIDLoopEncoderSettingsData data, PIDLoopEncoderSettingsData defaults, bool overrideSettings = false)
    {
      // Mirrors ReadSettings: the coefficient is written first, and the remaining six fields only
      // when it is non-zero, so a zero coefficient makes this call write no other field. Each
      // value is passed with its default and the same trailing argument 4.
      XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
      if (element != null)
      {
        WriteValue(element, "PIDLoopEncoderCoeff", data.EncoderPIDCalibCoeff, defaults.EncoderPIDCalibCoeff, 4);
        if (data.EncoderPIDCalibCoeff != 0.0m)
        {
          WriteValue(element, "PIDLoopMode", data.LoopMode, defaults.LoopMode, 4);
          WriteValue(element, "ProportionalGain", data.ProportionalGain, defaults.ProportionalGain, 4);
          WriteValue(element, "IntegralGain", data.IntegralGain, defaults.IntegralGain, 4);
          WriteValue(element, "DerivativeGain", data.DerivativeGain, defaults.DerivativeGain, 4);
          WriteValue(element, "PIDOutputLimit", data.PIDOutputLimit, defaults.PIDOutputLimit, 4);
          WriteValue(element, "PIDTolerance", data.PIDTolerance, defaults.PIDTolerance, 4);
        }
      }
    }

    /// <summary>
    ///
    /// </summary>
    protected internal override void ResetSettings()
    {
      // Restores the live record from the constructor defaults by struct assignment, so later
      // edits to _data leave _defaults unchanged.
      _data = _defaults;
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="data"></param>
    /// <param name="defaults"></param>
    protected internal override bool Compare(PIDLoopEncoderSettingsData data, PIDLoopEncoderSettingsData defaults)
    {
      // Uses the struct's Equals on all seven fields of the two records passed in, which need not
      // be this instance's own.
      return data.Equals(defaults);
    }
    #endregion

    #region ///////// helper methods //////////
    /// <summary>
    /// Returns a copy of the live record, since it is a struct; changing the copy has no effect on
    /// this instance.
    /// </summary>
    internal PIDLoopEncoderSettingsData Data()
    {
      return _data;
    }
    #endregion
  }
}
