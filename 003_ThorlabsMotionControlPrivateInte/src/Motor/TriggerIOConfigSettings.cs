/*
 * Keeps a motor's trigger input and output configuration as one struct of fifteen value fields and
 * moves it between properties, XML and a log dictionary. Both constructors build the same default
 * struct. The parameterless one starts the working data from those defaults, and the copy
 * constructor starts it from another instance's data. Properties read and write the working copy
 * directly, and ReadSettings and WriteSettings map each field to an XML value of the same name
 * under this section's child element. ResetSettings and Compare measure against the defaults, and
 * every copy of the data is by value, so instances never share state.
 */
using System.Xml;


namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    using Tools.Common;
    using System.Collections.Generic;
    using Internal;

    /// <summary>
    /// Trigger input and output configuration settings.
    /// </summary>
    public class TriggerIOConfigSettings :
            StdDeviceSettings<TriggerIOConfigSettings.TriggerIOConfigData>
    {
        #region Defaults

        /// <summary>
        /// Creates a section under the TriggerIOConfig section ID and the name "TriggerIOConfig",
        /// with all read/write options and working data that starts at the defaults.
        /// </summary>
        internal TriggerIOConfigSettings() :
            base(DeviceSettingsSectionIDs.TriggerIOConfig,
                DeviceSettingsUseType.UseEitherSettings,
                "TriggerIOConfig", StdDeviceSettings<TriggerIOConfigData>.ReadWriteOptions.All)
        {
            // The defaults leave both trigger directions disabled with high polarity and take
            // input from port 1. Forward and reverse position steps start at 0 with interval 0 and
            // one pulse each. Pulse width is 50000 and cycle count is 1, with move targets of 0
            // absolute and 1 relative. The copy constructor repeats this list, so both must stay
            // identical or a clone would reset and compare differently from its source.
            _defaults = new TriggerIOConfigData
            {
                TriggerInMode = MOT_TriggerInputModes.MOT_TrigIn_Disabled,
                TriggerInPolarity = MOT_TriggerPolarity.MOT_TrigPolarityHigh,
                TriggerOutMode = MOT_TriggerOutputModes.MOT_TrigOut_Disabled,
                TriggerOutPolarity = MOT_TriggerPolarity.MOT_TrigPolarityHigh,
                InputSource = MOT_TriggerInputSource.MOT_TrigPort1,
                StartPositionFwd = 0.0m,
                IntervalFwd = 0.0m,
                PulseCountFwd = 1,
                StartPositionRev = 0.0m,
                IntervalRev = 0.0m,
                PulseCountRev = 1,
                PulseWidth = 50000,
                CycleCount = 1,
                AbsoluteMovePosition = 0.0m,
                RelativeMovePosition = 1.0m
            };
            // Struct assignment copies the defaults, so property writes later change only _data.
            _data = _defaults;
        }

        /// <summary>
        /// Copy constructor used by Clone. It rebuilds the defaults from the literal values instead
        /// of taking them from the source.
        /// </summary>
        internal TriggerIOConfigSettings(TriggerIOConfigSettings source) :
            base(DeviceSettingsSectionIDs.TriggerIOConfig,
                DeviceSettingsUseType.UseEitherSettings,
                "TriggerIOConfig", StdDeviceSettings<TriggerIOConfigData>.ReadWriteOptions.All)
        {
            _defaults = new TriggerIOConfigData
            {
                TriggerInMode = MOT_TriggerInputModes.MOT_TrigIn_Disabled,
                TriggerInPolarity = MOT_TriggerPolarity.MOT_TrigPolarityHigh,
                TriggerOutMode = MOT_TriggerOutputModes.MOT_TrigOut_Disabled,
                TriggerOutPolarity = MOT_TriggerPolarity.MOT_TrigPolarityHigh,
                InputSource = MOT_TriggerInputSource.MOT_TrigPort1,
                StartPositionFwd = 0.0m,
                IntervalFwd = 0.0m,
                PulseCountFwd = 1,
                StartPositionRev = 0.0m,
                IntervalRev = 0.0m,
                PulseCountRev = 1,
                PulseWidth = 50000,
                CycleCount = 1,
                AbsoluteMovePosition = 0.0m,
                RelativeMovePosition = 1.0m
            };
            // Takes the source's current data by value, so the clone and the source can then be
            // edited independently.
            _data = source._data;
        }
        #endregion Defaults

        #region Data
        /// <summary>
        /// The trigger IO configuration data.
        /// </summary>
        public struct TriggerIOConfigData
        {
            public MOT_TriggerInputModes TriggerInMode;
            /// <summary>
            /// The input and output polarity fields share one enum type but are stored, read and
            /// written separately.
            /// </summary>
            public MOT_TriggerPolarity TriggerInPolarity;
            public MOT_TriggerOutputModes TriggerOutMode;
            public MOT_TriggerPolarity TriggerOutPolarity;
            public MOT_TriggerInputSource InputSource;
            /// <summary>
            /// The forward and reverse groups of start position, interval and pulse count are
            /// independent fields. Nothing in this class ties a pulse count to its interval or
            /// makes one direction follow the other.
            /// </summary>
            public decimal StartPositionFwd;
            public decimal IntervalFwd;
            public int PulseCountFwd;
            public decimal StartPositionRev;
            public decimal IntervalRev;
            public int PulseCountRev;
            /// <summary>
            /// Stored and written as a plain int with no unit conversion or range check in this
            /// class.
            /// </summary>
            public int PulseWidth;
            public int CycleCount;
            /// <summary>
            /// These two targets are stored whatever input mode is set; nothing here links them to
            /// the input modes with matching names.
            /// </summary>
            public decimal AbsoluteMovePosition;
            public decimal RelativeMovePosition;
        }
        #endregion Data

        #region Enums

        /// <summary>
        /// Trigger Input Modes.
        /// </summary>
        public enum MOT_TriggerInputModes : short
        {
            /// <summary>
            /// Zero means disabled, which is also what a zero-initialised struct holds.
            /// </summary>
            MOT_TrigIn_Disabled = 0x00,
            MOT_TrigIn_GPI = 0x01,
            MOT_TrigIn_RelativeMove = 0x02,
            MOT_TrigIn_AbsoluteMove = 0x03,
            MOT_TrigIn_Home = 0x04,
            MOT_TrigIn_Stop = 0x05
        }

        /// <summary>
        /// Trigger Input Sources.
        /// </summary>
        public enum MOT_TriggerInputSource : short
        {
            /// <summary>
            /// Software is the zero member, so a struct built without the constructor defaults
            /// selects MOT_TrigSoftware rather than the port 1 default.
            /// </summary>
            MOT_TrigSoftware = 0x00,
            MOT_TrigPort1 = 0x01,
            MOT_TrigPort2 = 0x02,
            MOT_TrigPort3 = 0x03
        }

        /// <summary>
        /// Trigger Output Modes.
        /// </summary>
        public enum MOT_TriggerOutputModes : short
        {
            /// <summary>
            /// After Disabled, the members run consecutively from 0x0A to 0x12 rather than from
            /// 0x01, so a value between 0x01 and 0x09 matches no member.
            /// </summary>
            MOT_TrigOut_Disabled = 0x00,
            MOT_TrigOut_GPO = 0x0A,
            MOT_TrigOut_InMotion = 0x0B,
            MOT_TrigOut_AtMaxVelocity = 0x0C,
            MOT_TrigOut_AtPositionStepFwd = 0x0D,
            MOT_TrigOut_AtPositionStepRev = 0x0E,
            MOT_TrigOut_AtPositionStepBoth = 0x0F,
            MOT_TrigOut_AtFwdLimit = 0x10,
            MOT_TrigOut_AtBwdLimit = 0x11,
            MOT_TrigOut_AtLimit = 0x12
        }

        /// <summary>
        /// Trigger Polarity.
        /// </summary>
        public enum MOT_TriggerPolarity : short
        {
            /// <summary>
            /// No member has the value zero, so a zero-initialised struct holds a polarity that
            /// matches neither High nor Low. The constructors avoid this by setting both polarities
            /// to High.
            /// </summary>
            MOT_TrigPolarityHigh = 0x01,
            MOT_TrigPolarityLow = 0x02
        }
        #endregion Enums

        #region Methods
        /// <summary>
        /// Copies only the working data from another trigger section. A null source or a section of
        /// another type makes the `as` cast return null, and nothing changes. The defaults are
        /// never copied.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            TriggerIOConfigSettings derivedSource = source as TriggerIOConfigSettings;

            if (derivedSource != null)
                _data = derivedSource._data;
        }

        /// <summary>
        /// Returns an independent copy through the copy constructor: current values plus freshly
        /// built defaults.
        /// </summary>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new TriggerIOConfigSettings(this);
        }

        /// <summary>
        /// None of the setters validate. Any short cast to an enum is kept, as is a pulse or cycle
        /// count of zero or below, and each is later logged and written to XML as given.
        /// </summary>
        public MOT_TriggerInputModes TriggerInMode
        {
            get { return _data.TriggerInMode; }
            set
            {
                _data.TriggerInMode = value;
            }
        }

        public MOT_TriggerPolarity TriggerInPolarity
        {
            get { return _data.TriggerInPolarity; }
            set
            {
                _data.TriggerInPolarity = value;
            }
        }

        public MOT_TriggerOutputModes TriggerOutMode
        {
            get { return _data.TriggerOutMode; }
            set
            {
                _data.TriggerOutMode = value;
            }
        }

        public MOT_TriggerPolarity TriggerOutPolarity
        {
            get { return _data.TriggerOutPolarity; }
            set
            {
                _data.TriggerOutPolarity = value;
            }
        }

        public MOT_TriggerInputSource InputSource
        {
            get { return _data.InputSource; }
            set
            {
                _data.InputSource = value;
            }
        }

        public decimal StartPositionFwd
        {
            get { return _data.StartPositionFwd; }
            set
            {
                _data.StartPositionFwd = value;
            }
        }

        public decimal IntervalFwd
        {
            get { return _data.IntervalFwd; }
            set
            {
                _data.IntervalFwd = value;
            }
        }

        public int PulseCountFwd
        {
            get { return _data.PulseCountFwd; }
            set
            {
                _data.PulseCountFwd = value;
            }
        }

        public decimal StartPositionRev
        {
            get { return _data.StartPositionRev; }
            set
            {
                _data.StartPositionRev = value;
            }
        }

        public decimal IntervalRev
        {
            get { return _data.IntervalRev; }
            set
            {
                _data.IntervalRev = value;
            }
        }

        public int PulseCountRev
        {
            get { return _data.PulseCountRev; }
            set
            {
                _data.PulseCountRev = value;
            }
        }

        public int PulseWidth
        {
            get { return _data.PulseWidth; }
            set
            {
                _data.PulseWidth = value;
            }
        }

        public int CycleCount
        {
            get { return _data.CycleCount; }
            set
            {
                _data.CycleCount = value;
            }
        }


        public decimal AbsoluteMovePosition
        {
            get { return _data.AbsoluteMovePosition; }
            set
            {
                _data.AbsoluteMovePosition = value;
            }
        }
        public decimal RelativeMovePosition
        {
            get { return _data.RelativeMovePosition; }
            set
            {
                _data.RelativeMovePosition = value;
            }
        }
        /// <summary>
        /// When overload is true, the collection is left unchanged. Otherwise all fifteen fields
        /// are added through AddOrReplace, each under its own field name, enums as enum values and
        /// numbers as decimal or int.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("TriggerInMode", _data.TriggerInMode);
                logCollection.AddOrReplace("TriggerInPolarity", _data.TriggerInPolarity);
                logCollection.AddOrReplace("TriggerOutMode", _data.TriggerOutMode);
                logCollection.AddOrReplace("TriggerOutPolarity", _data.TriggerOutPolarity);
                logCollection.AddOrReplace("InputSource", _data.InputSource);
                logCollection.AddOrReplace("StartPositionFwd", _data.StartPositionFwd);
                logCollection.AddOrReplace("IntervalFwd", _data.IntervalFwd);
                logCollection.AddOrReplace("PulseCountFwd", _data.PulseCountFwd);
                logCollection.AddOrReplace("StartPositionRev", _data.StartPositionRev);
                logCollection.AddOrReplace("IntervalRev", _data.IntervalRev);
                logCollection.AddOrReplace("PulseCountRev", _data.PulseCountRev);
                logCollection.AddOrReplace("PulseWidth", _data.PulseWidth);
                logCollection.AddOrReplace("CycleCount", _data.CycleCount);
                logCollection.AddOrReplace("AbsoluteMovePosition", _data.AbsoluteMovePosition);
                logCollection.AddOrReplace("RelativeMovePosition", _data.RelativeMovePosition);
            }
        }
        #endregion Methods

        #region IDeviceSettings

        /// <summary>
        /// Looks up the child element named by this section's Name, passing false. A null result
        /// leaves data untouched and returns false, so the caller can tell no section was present.
        /// Otherwise each of the fifteen fields is read from that element with a default value
        /// passed along, and true is returned. overrideSettings is not consulted.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref TriggerIOConfigData data, TriggerIOConfigData defaults, bool overrideSettings)
        {
            XmlElement TriggerIOConfigElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (TriggerIOConfigElement != null)
            {
                data.TriggerInMode = ReadValue(TriggerIOConfigElement, "TriggerInMode", defaults.TriggerInMode);
                data.TriggerInPolarity = ReadValue(TriggerIOConfigElement, "TriggerInPolarity", defaults.TriggerInPolarity);
                data.TriggerOutMode = ReadValue(TriggerIOConfigElement, "TriggerOutMode", defaults.TriggerOutMode);
                data.TriggerOutPolarity = ReadValue(TriggerIOConfigElement, "TriggerOutPolarity", defaults.TriggerOutPolarity);
                data.InputSource = ReadValue(TriggerIOConfigElement, "InputSource", defaults.InputSource);
                data.StartPositionFwd = ReadValue(TriggerIOConfigElement, "StartPositionFwd", defaults.StartPositionFwd);
                data.IntervalFwd  = ReadValue(TriggerIOConfigElement, "IntervalFwd", defaults.IntervalFwd);
                data.PulseCountFwd = ReadValue(TriggerIOConfigElement, "PulseCountFwd", defaults.PulseCountFwd);
                data.StartPositionRev = ReadValue(TriggerIOConfigElement, "StartPositionRev", defaults.StartPositionRev);
                data.IntervalRev = ReadValue(TriggerIOConfigElement, "IntervalRev", defaults.IntervalFwd);
                data.PulseCountRev = ReadValue(TriggerIOConfigElement, "PulseCountRev", defaults.PulseCountRev);
                data.PulseWidth = ReadValue(TriggerIOConfigElement, "PulseWidth", defaults.PulseWidth);
                data.CycleCount = ReadValue(TriggerIOConfigElement, "CycleCount", defaults.CycleCount);
                data.AbsoluteMovePosition = ReadValue(TriggerIOConfigElement, "AbsoluteMovePosition", defaults.AbsoluteMovePosition);
                data.RelativeMovePosition = ReadValue(TriggerIOConfigElement, "RelativeMovePosition", defaults.RelativeMovePosition);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the same fifteen names that ReadSettings reads. It names the type argument
        /// explicitly for each call: the enum types for modes, polarity and source, decimal for
        /// positions and intervals, and int for counts, pulse width and cycle count. The lookup
        /// passes true, and the null check skips all writes if no element is returned.
        /// overrideSettings is not consulted.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, TriggerIOConfigData data, TriggerIOConfigData defaults, bool overrideSettings)
        {
            XmlElement TriggerIOConfigElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (TriggerIOConfigElement != null)
            {
                this.WriteValue<MOT_TriggerInputModes>(TriggerIOConfigElement, "TriggerInMode", data.TriggerInMode, defaults.TriggerInMode, 4);
                this.WriteValue<MOT_TriggerPolarity>(TriggerIOConfigElement, "TriggerInPolarity", data.TriggerInPolarity, defaults.TriggerInPolarity, 4);
                this.WriteValue<MOT_TriggerOutputModes>(TriggerIOConfigElement, "TriggerOutMode", data.TriggerOutMode, defaults.TriggerOutMode, 4);
                this.WriteValue<MOT_TriggerPolarity>(TriggerIOConfigElement, "TriggerOutPolarity", data.TriggerOutPolarity, defaults.TriggerOutPolarity, 4);
                this.WriteValue<MOT_TriggerInputSource>(TriggerIOConfigElement, "InputSource", data.InputSource, defaults.InputSource, 4);
                this.WriteValue<decimal>(TriggerIOConfigElement, "StartPositionFwd", data.StartPositionFwd, defaults.StartPositionFwd, 4);
                this.WriteValue<decimal>(TriggerIOConfigElement, "IntervalFwd", data.IntervalFwd, defaults.IntervalFwd, 4);
                this.WriteValue<int>(TriggerIOConfigElement, "PulseCountFwd", data.PulseCountFwd, defaults.PulseCountFwd, 4);
                this.WriteValue<decimal>(TriggerIOConfigElement, "StartPositionRev", data.StartPositionRev, defaults.StartPositionRev, 4);
                this.WriteValue<decimal>(TriggerIOConfigElement, "IntervalRev", data.IntervalRev, defaults.IntervalRev, 4);
                this.WriteValue<int>(TriggerIOConfigElement, "PulseCountRev", data.PulseCountRev, defaults.PulseCountRev, 4);
                this.WriteValue<int>(TriggerIOConfigElement, "PulseWidth", data.PulseWidth, defaults.PulseWidth, 4);
                this.WriteValue<int>(TriggerIOConfigElement, "CycleCount", data.CycleCount, defaults.CycleCount, 4);
                this.WriteValue<decimal>(TriggerIOConfigElement, "AbsoluteMovePosition", data.AbsoluteMovePosition, defaults.AbsoluteMovePosition, 4);
                this.WriteValue<decimal>(TriggerIOConfigElement, "RelativeMovePosition", data.RelativeMovePosition, defaults.RelativeMovePosition, 4);
            }
        }

        /// <summary>
        /// Throws away all property changes by copying the defaults back into the working data.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Returns true only when all fifteen fields equal those in defaults, by the struct's value
        /// equality. For example, a default section whose PulseWidth was set from 50000 to 40000
        /// compares false.
        /// </summary>
        protected internal override bool Compare(TriggerIOConfigData data, TriggerIOConfigData defaults)
        {
            return data.Equals(defaults);
        }

        /// <summary>
        /// Returns a copy of the working struct, so callers that change the returned value do not
        /// alter this section's settings.
        /// </summary>
        internal TriggerIOConfigData Data()
        {
            return _data;
        }
        #endregion IDeviceSettings
    }
}
