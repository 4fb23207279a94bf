/*
 * Holds display options for the position aligner: normalising XY to the sum, showing labels,
 * overlaying the sum mask and the attached detector type. Unlike the other sections in this folder
 * it is built with OnlyUseFileSettings rather than UseEitherSettings. The options live in one
 * GUISettingsData struct whose fields the properties read and write directly. ReadSettings and
 * WriteSettings map each field to a same-named XML value, while ResetSettings and Compare work
 * against built-in defaults of all flags true and detector KPA_Other.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;


namespace Thorlabs.MotionControl.PrivateInternal.PositionAligner
{
    #region GUISettings
    public class GUISettings : StdDeviceSettings<GUISettings.GUISettingsData>
    {
        #region constructors


        internal GUISettings() :
            base(DeviceSettingsSectionIDs.QuadGUISettings, DeviceSettingsUseType.OnlyUseFileSettings, "GUISettings", ReadWriteOptions.All)
        {
            // All three flags default to true and the detector to KPA_Other (255).
            _defaults = new GUISettingsData
            {
                NormalizeXYtoSum = true,
                DisplayLabels = true,
                OverlaySumMask = true,
                Detector = Detector_Types.KPA_Other
            }; 
            _data = _defaults;
        }

        /// <summary>
        /// Copies only the source's current record; the defaults are rebuilt from the same literals
        /// as the parameterless constructor, so the two initialisers must be kept in step.
        /// </summary>
        internal GUISettings(GUISettings source) :
            base(DeviceSettingsSectionIDs.QuadGUISettings, DeviceSettingsUseType.OnlyUseFileSettings, "GUISettings", ReadWriteOptions.All)
        {
            _defaults = new GUISettingsData
            {
                NormalizeXYtoSum = true,
                DisplayLabels = true,
                OverlaySumMask = true,
                Detector = Detector_Types.KPA_Other
            }; 
            _data = source._data;
        }

        #endregion constructors

        #region abstract base virtual function overrides

        /// <summary>
        /// Sources that are not GUISettings are ignored without error.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            GUISettings sourceSettings = source as GUISettings;
            if (sourceSettings != null )
            {
                _data = sourceSettings._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new GUISettings(this);
        }
        #endregion

        #region public members 

        public bool NormalizeXYtoSum
        {
            get { return _data.NormalizeXYtoSum; }
            set { _data.NormalizeXYtoSum = value; }
        }
        public bool DisplayLabels
        {
            get { return _data.DisplayLabels; }
            set { _data.DisplayLabels = value; }
        }
        public bool OverlaySumMask
        {
            get { return _data.OverlaySumMask; }
            set { _data.OverlaySumMask = value; }
        }
        public Detector_Types Detector
        {
            get { return _data.Detector; }
            set { _data.Detector = value; }
        }

        #endregion
        #region public enumerations
        /// <summary>
        /// Stored as short. No member is 0, so a zero-initialised GUISettingsData holds a Detector
        /// value with no name; the built-in defaults avoid this by setting KPA_Other.
        /// </summary>
        public enum Detector_Types : short
        {
            KPA_PDQ80A = 1,
            KPA_PDQ30C = 2,
            KPA_PDP90A = 3,
            KPA_Other = 255,
        }
        #endregion public enumerations
        #region public struct
        public struct GUISettingsData
        {
            public bool NormalizeXYtoSum;
            public bool DisplayLabels;
            public bool OverlaySumMask;
            public Detector_Types Detector;
        }
        #endregion

        #region Virtual function overrides
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                // Logged keys match the XML names used by ReadSettings and WriteSettings.
                logCollection.AddOrReplace("NormalizeXYtoSum", this._data.NormalizeXYtoSum);
                logCollection.AddOrReplace("DisplayLabels", this._data.DisplayLabels);
                logCollection.AddOrReplace("OverlaySumMask", this._data.OverlaySumMask);
                logCollection.AddOrReplace("Detector", this._data.Detector);
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref GUISettingsData data,
                                                      GUISettingsData defaults, bool overrideSettings)
        {
            // Returns false and leaves data unchanged when no child named Name is found.
            XmlElement currentElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (currentElement != null)
            {
                // Each field is read with the matching field of defaults passed as its fallback.
                data.NormalizeXYtoSum = ReadValue(currentElement, "NormalizeXYtoSum", defaults.NormalizeXYtoSum);
                data.DisplayLabels = ReadValue(currentElement, "DisplayLabels", defaults.DisplayLabels); 
                data.OverlaySumMask = ReadValue(currentElement, "OverlaySumMask", defaults.OverlaySumMask);               
                data.Detector = ReadValue(currentElement, "Detector", defaults.Detector);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, GUISettingsData data,
                                                       GUISettingsData defaults, bool overrideSettings)
        {
            // Precision is passed to WriteValue even though every value here is a bool or an enum.
            const int CurrentPrecision = 4;
            XmlElement currentElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (currentElement != null)
            {
                WriteValue(currentElement, "NormalizeXYtoSum", data.NormalizeXYtoSum, defaults.NormalizeXYtoSum, CurrentPrecision);
                WriteValue(currentElement, "DisplayLabels", data.DisplayLabels, defaults.DisplayLabels, CurrentPrecision);
                WriteValue(currentElement, "OverlaySumMask", data.OverlaySumMask, defaults.OverlaySumMask, CurrentPrecision);
                WriteValue(currentElement, "Detector", data.Detector, defaults.Detector, CurrentPrecision);
            }

        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Field-by-field struct equality: the record matches only if all four fields equal the
        /// defaults.
        /// </summary>
        protected internal override bool Compare(GUISettingsData data, GUISettingsData defaults)
        {
            return data.Equals(defaults);
        }
        #endregion

    }
    #endregion
}
