/*
 * Holds the position-demand setup for the aligner: X and Y demand limits, where the low-voltage
 * output is routed, what the output holds in open loop, and a signed feedback gain for each axis.
 * All eight values sit in one PositionDemandingSettingsData struct, so assignments between _data,
 * _defaults and another section copy the whole record. ReadSettings and WriteSettings map each
 * field to one XML value inside a child element named after the section. ResetSettings and Compare
 * use built-in defaults of ±10 limits, SMAOnly routing, HoldOnZero and gains of 10.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;


namespace Thorlabs.MotionControl.PrivateInternal.PositionAligner
{
    
    #region PositionDemandingSettings
    public class PositionDemandingSettings : StdDeviceSettings<PositionDemandingSettings.PositionDemandingSettingsData>
    {
        #region constructors

        internal PositionDemandingSettings() :
            base(DeviceSettingsSectionIDs.QuadPositionDemandingSettings, DeviceSettingsUseType.UseEitherSettings, "PositionDemandingSettings", ReadWriteOptions.All)
        {
            // Limits default to a symmetric range of -10 to 10 on both axes, and both signed gains
            // to 10.
            _defaults = new PositionDemandingSettingsData
            {
                MinXdemand = -10,
                MinYdemand = -10,
                MaxXdemand = 10,
                MaxYdemand = 10,
                LVoutRoute = LowVoltageRoute.SMAOnly,
                OpenLoopOption = OpenLoopHoldValues.HoldOnZero,
                XFeedbackSignedGain = 10,
                YFeedbackSignedGain = 10
            };
            _data = _defaults;
        }

        /// <summary>
        /// Copies only the source's current record; the defaults are rebuilt from the same literals
        /// as the parameterless constructor, so the two initialisers must be kept in step.
        /// </summary>
        internal PositionDemandingSettings(PositionDemandingSettings  source) :
            base(DeviceSettingsSectionIDs.QuadPositionDemandingSettings, DeviceSettingsUseType.UseEitherSettings, "PositionDemandingSettings", ReadWriteOptions.All)
        {
            _defaults = new PositionDemandingSettingsData
            {
                MinXdemand = -10,
                MinYdemand = -10,
                MaxXdemand = 10,
                MaxYdemand = 10,
                LVoutRoute = LowVoltageRoute.SMAOnly,
                OpenLoopOption = OpenLoopHoldValues.HoldOnZero,
                XFeedbackSignedGain = 10,
                YFeedbackSignedGain = 10
            }; 
            _data = source._data;
        }

        #endregion constructors

        #region abstract base virtual function overrides

        /// <summary>
        /// Sources of any other type leave the current record unchanged.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            PositionDemandingSettings sourceSettings = source as PositionDemandingSettings;
            if (sourceSettings != null)
            {
                _data = sourceSettings._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new PositionDemandingSettings(this);
        }
        #endregion

        #region public members 

        /// <summary>
        /// No setter checks that a minimum stays below its maximum, so MinXdemand = 20 with
        /// MaxXdemand = 10 is stored as given.
        /// </summary>
        public double MinXdemand
        {
            get { return _data.MinXdemand; }
            set { _data.MinXdemand = value; }
        }
        public double MinYdemand
        {
            get { return _data.MinYdemand; }
            set { _data.MinYdemand = value; }
        }
        public double MaxXdemand
        {
            get { return _data.MaxXdemand; }
            set { _data.MaxXdemand = value; }
        }
        public double MaxYdemand
        {
            get { return _data.MaxYdemand; }
            set { _data.MaxYdemand = value; }
        }
        public LowVoltageRoute LVoutRoute
        {
            get { return _data.LVoutRoute; }
            set { _data.LVoutRoute = value; }
        }
        public OpenLoopHoldValues OpenLoopOption
        {
            get { return _data.OpenLoopOption; }
            set { _data.OpenLoopOption = value; }
        }
        /// <summary>
        /// The setter accepts any double, negative values included, with no check.
        /// </summary>
        public double XFeedbackSignedGain
        {
            get { return _data.XFeedbackSignedGain; }
            set { _data.XFeedbackSignedGain = value; }
        }
        public double YFeedbackSignedGain
        {
            get { return _data.YFeedbackSignedGain; }
            set { _data.YFeedbackSignedGain = value; }
        }
        #endregion public members 

        #region public enumerations

        /// <summary>
        /// Stored as short; RouteUndefined is 0, which is what a zero-initialised record holds.
        /// </summary>
        public enum LowVoltageRoute : short
        {
            RouteUndefined = 0,
            SMAOnly = 1,
            HubAndSMA = 2
        }

        /// <summary>
        /// No member is 0, so a zero-initialised record holds an unnamed OpenLoopOption; the
        /// built-in defaults set HoldOnZero (1) explicitly.
        /// </summary>
        public enum OpenLoopHoldValues : short
        {
            HoldOnZero = 1,
            HoldOnLastValue = 2
        }



        #endregion

        #region public struct
        public struct PositionDemandingSettingsData
        {
            public double MinXdemand;
            public double MinYdemand;
            public double MaxXdemand;
            public double MaxYdemand;
            public LowVoltageRoute LVoutRoute;
            public OpenLoopHoldValues OpenLoopOption;
            public double XFeedbackSignedGain;
            public double YFeedbackSignedGain;
        }
        #endregion

        #region Virtual function overrides
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                // Log keys match the XML names, including the lower-case lowVoltageOutputRoute,
                // xFeedbackSignedGain and yFeedbackSignedGain.
                logCollection.AddOrReplace("MinXdemand", this._data.MinXdemand);
                logCollection.AddOrReplace("MinYdemand", this._data.MinYdemand);
                logCollection.AddOrReplace("MaxXdemand", this._data.MaxXdemand);
                logCollection.AddOrReplace("MaxYdemand", this._data.MaxYdemand);
                logCollection.AddOrReplace("lowVoltageOutputRoute", this._data.LVoutRoute);
                logCollection.AddOrReplace("OpenLoopOption", this._data.OpenLoopOption);
                logCollection.AddOrReplace("xFeedbackSignedGain", this._data.XFeedbackSignedGain);
                logCollection.AddOrReplace("yFeedbackSignedGain", this._data.YFeedbackSignedGain);
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref PositionDemandingSettingsData data,
                                                      PositionDemandingSettingsData defaults, bool overrideSettings)
        {
            // When the section's child element is absent, returns false and data is left
            // unchanged.
            XmlElement currentElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (currentElement != null )
            {
                
                // Each field is read with the matching field of defaults passed as its fallback.
                data.MinXdemand = ReadValue(currentElement, "MinXdemand", defaults.MinXdemand);
                data.MinYdemand = ReadValue(currentElement, "MinYdemand", defaults.MinYdemand);
                data.MaxXdemand = ReadValue(currentElement, "MaxXdemand", defaults.MaxXdemand);
                data.MaxYdemand = ReadValue(currentElement, "MaxYdemand", defaults.MaxYdemand);
                // The XML name differs from the property name LVoutRoute; ReadSettings and
                // WriteSettings must use the same string, or values written by one would not be
                // matched by the other.
                data.LVoutRoute = ReadValue(currentElement, "lowVoltageOutputRoute", defaults.LVoutRoute);
                data.OpenLoopOption = ReadValue(currentElement, "OpenLoopOption", defaults.OpenLoopOption);
                data.XFeedbackSignedGain = ReadValue(currentElement, "xFeedbackSignedGain", defaults.XFeedbackSignedGain);
                data.YFeedbackSignedGain = ReadValue(currentElement, "yFeedbackSignedGain", defaults.YFeedbackSignedGain);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, PositionDemandingSettingsData data,
                                                       PositionDemandingSettingsData defaults, bool overrideSettings)
        {
            // Precision handed to every WriteValue call below.
            const int CurrentPrecision = 4;
            XmlElement currentElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (currentElement != null)
            {
                // Uses the same element names as ReadSettings, each value passed with its matching
                // default.
                WriteValue(currentElement, "MinXdemand", data.MinXdemand, defaults.MinXdemand, CurrentPrecision);
                WriteValue(currentElement, "MinYdemand", data.MinYdemand, defaults.MinYdemand, CurrentPrecision);
                WriteValue(currentElement, "MaxXdemand", data.MaxXdemand, defaults.MaxXdemand, CurrentPrecision);
                WriteValue(currentElement, "MaxYdemand", data.MaxYdemand, defaults.MaxYdemand, CurrentPrecision);
                WriteValue(currentElement, "lowVoltageOutputRoute", data.LVoutRoute, defaults.LVoutRoute, CurrentPrecision);
                WriteValue(currentElement, "OpenLoopOption", data.OpenLoopOption, defaults.OpenLoopOption, CurrentPrecision);
                WriteValue(currentElement, "xFeedbackSignedGain", data.XFeedbackSignedGain, defaults.XFeedbackSignedGain, CurrentPrecision);
                WriteValue(currentElement, "yFeedbackSignedGain", data.YFeedbackSignedGain, defaults.YFeedbackSignedGain, CurrentPrecision);
            }

        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// ValueType.Equals compares all eight fields, doubles exactly, so the record equals the
        /// defaults only if every field does.
        /// </summary>
        protected internal override bool Compare(PositionDemandingSettingsData data, PositionDemandingSettingsData defaults)
        {
            return data.Equals(defaults);
        }
        #endregion

    }
    #endregion
}
