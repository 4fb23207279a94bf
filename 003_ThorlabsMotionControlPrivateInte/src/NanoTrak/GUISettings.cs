/*
 * Keeps the NanoTrak screen options as a struct record: label display, the horizontal and vertical
 * relative-circle increments, their display units and a calibration value. A default record is
 * built in each constructor. The section is registered to use only file settings. The properties
 * edit the current record in place, Copy and Clone carry over only the current record, and
 * ResetSettings restores the defaults. ReadSettings and WriteSettings map the record to five
 * elements in a child group, and LogSettings reports the same values under descriptive keys.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.NanoTrak
{

    public class GUISettings : StdDeviceSettings<GUISettings.GUISettingsData>
    {
        #region Enumerations
        /// <summary>
        /// Value giving the options for DisplayUnits.
        /// </summary>
        public enum DisplayUnits : short
        {   
             /// <summary>
             /// The values start at 1, so a zeroed record holds no named unit; the constructors set
             /// NTUnits explicitly.
             /// </summary>
             NTUnits = 1,
             Microns = 2,
             Percentage = 3
        }        
        #endregion

        #region Structures

        /// <summary>
        /// A value type made of a bool, decimals and an enum; each assignment copies the whole
        /// record.
        /// </summary>
        public struct GUISettingsData
        {
            public bool DisplayLabels;
            public decimal RelativeCircleHorzIncrements;
            public decimal RelativeCircleVertIncrements;
            public DisplayUnits RelativeCircleDisplayUnits;
            public decimal RelativeCircleCalibration;
        }
        #endregion

        #region Construction
        internal GUISettings()
            : base(DeviceSettingsSectionIDs.NanoTrakGUISettings, DeviceSettingsUseType.OnlyUseFileSettings, "NanoTrakScreenSettings", ReadWriteOptions.All)
        {
            // Defaults are labels shown, both increments 0.5, NTUnits and calibration 2.0. Only
            // _defaults is built here, and _data then receives its own copy.
            _defaults = new GUISettingsData
            {
                DisplayLabels = true,
                RelativeCircleHorzIncrements = 0.5M,
                RelativeCircleVertIncrements = 0.5M,
                RelativeCircleDisplayUnits = DisplayUnits.NTUnits,
                RelativeCircleCalibration = 2.0M
                
            };

            _data = _defaults;
        }
        /// <summary>
        /// Used by Clone: the defaults are built fresh, and the current values come from source
        /// through Data(), which returns a copy of its record.
        /// </summary>
        internal GUISettings(GUISettings source)
            : base(DeviceSettingsSectionIDs.NanoTrakGUISettings, DeviceSettingsUseType.OnlyUseFileSettings, "NanoTrakScreenSettings", ReadWriteOptions.All)
        {
            _defaults = new GUISettingsData
            {
                DisplayLabels = true,
                RelativeCircleHorzIncrements = 0.5M,
                RelativeCircleVertIncrements = 0.5M,
                RelativeCircleDisplayUnits = DisplayUnits.NTUnits,
                RelativeCircleCalibration = 2.0M
              
            };

            _data = source.Data();
        }
        #endregion

        #region DeviceSettingsSection members      
        internal override void Copy(DeviceSettingsSectionBase source)
        {   
            // A null source or a section of another type is ignored without error, leaving _data
            // as it was.
            var nanoTrakGUI = source as GUISettings;
            if (nanoTrakGUI != null)
            {   
                _data = nanoTrakGUI.Data();
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new GUISettings(this);
        }

        #region Properties      
        /// <summary>
        /// Each property reads or writes one field of the _data struct in place, which works
        /// because _data is a field.
        /// </summary>
        public bool DisplayLabels
        {
            get { return _data.DisplayLabels; }
            set { _data.DisplayLabels = value; }
        }

        public decimal RelativeCircleHorzIncrements
        {
            get { return _data.RelativeCircleHorzIncrements; }
            set { _data.RelativeCircleHorzIncrements = value; }
        }
        public decimal RelativeCircleVertIncrements
        {
            get { return _data.RelativeCircleVertIncrements; }
            set { _data.RelativeCircleVertIncrements = value; }
        }

        public DisplayUnits RelativeCircleDisplayUnits
        {
            get { return _data.RelativeCircleDisplayUnits; }
            set { _data.RelativeCircleDisplayUnits = value; }
        }

        public decimal RelativeCircleCalibration
        {
            get { return _data.RelativeCircleCalibration; }
            set { _data.RelativeCircleCalibration = value; }
        }

        #endregion

        /// <summary>
        /// Logs nothing when overload is true. These keys are free text, separate from the XML
        /// element names, so renaming one does not affect saved files.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("Display Labels", _data.DisplayLabels);
                logCollection.AddOrReplace("Relative Circle Move Increments Calibration", _data.RelativeCircleCalibration);
                logCollection.AddOrReplace("Relative Circle Move Increments Display Units", _data.RelativeCircleDisplayUnits);
                logCollection.AddOrReplace("Relative Circle Move Increments Horizontal", _data.RelativeCircleHorzIncrements);
                logCollection.AddOrReplace("Relative Circle Move Increments Vertical", _data.RelativeCircleVertIncrements);
            }
        }

        /// <summary>
        /// Returns false with data unchanged when the group is absent; otherwise all five fields
        /// are overwritten, with the matching field of defaults passed to ReadValue as each
        /// fallback.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref GUISettingsData data, GUISettingsData defaults, bool overrideSettings)
        {           
            XmlElement group = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (group != null)
            {
                data.DisplayLabels = ReadValue(group, "DisplayLabels", defaults.DisplayLabels);
                data.RelativeCircleCalibration = ReadValue(group, "RelativeCircleCalibration", defaults.RelativeCircleCalibration);
                // The horizontal increment is stored under the element RelativeCircleVertical and
                // the vertical one under RelativeCircleHorizontal. WriteSettings uses the same
                // pairing, so values round-trip; changing the names on only one side would swap
                // the two increments in existing files.
                data.RelativeCircleHorzIncrements = ReadValue(group, "RelativeCircleVertical", defaults.RelativeCircleHorzIncrements);
                data.RelativeCircleVertIncrements = ReadValue(group, "RelativeCircleHorizontal", defaults.RelativeCircleVertIncrements);
                data.RelativeCircleDisplayUnits = ReadValue(group, "RelativeCircleDisplayUnits", defaults.RelativeCircleDisplayUnits);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, GUISettingsData data, GUISettingsData defaults, bool overrideSettings)
        {           
            XmlElement group = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (group != null)
            {
                WriteValue(group, "DisplayLabels", data.DisplayLabels, defaults.DisplayLabels);
                WriteValue(group, "RelativeCircleCalibration", data.RelativeCircleCalibration, defaults.RelativeCircleCalibration);
                // This name-to-field pairing must match ReadSettings exactly.
                WriteValue(group, "RelativeCircleVertical", data.RelativeCircleHorzIncrements, defaults.RelativeCircleHorzIncrements);
                WriteValue(group, "RelativeCircleHorizontal", data.RelativeCircleVertIncrements, defaults.RelativeCircleVertIncrements);
                WriteValue(group, "RelativeCircleDisplayUnits", data.RelativeCircleDisplayUnits, defaults.RelativeCircleDisplayUnits);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// True only when all five fields equal the defaults; for example, setting DisplayLabels to
        /// false alone makes this false.
        /// </summary>
        protected internal override bool Compare(GUISettingsData data, GUISettingsData defaults)
        {
            return  data.Equals(defaults);
        }
        #endregion

        /// <summary>
        /// Used by the copy constructor and Copy; it returns the record by value.
        /// </summary>
        internal GUISettingsData Data()
        {
            return _data;
        }
    }
}
