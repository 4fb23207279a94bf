/*
 * Holds the tracking section shared by derived NanoTrak tracking settings: loop gain, horizontal
 * and vertical phase compensation and track threshold, kept in a struct alongside a defaults copy
 * of the same struct. Because the struct is a value type, assigning _baseData from the defaults or
 * from another instance copies the fields, so later edits through the properties leave the source
 * unchanged. Reading and writing go through a child element named by Name, each value paired with
 * its default. The read, write, compare and reset methods and InitialiseDefaultLUT are virtual so
 * derived classes can replace them.
 */
using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.NanoTrak
{
    /// <summary>
    /// The collection of all shared and device specific settings 
    /// </summary>
    public abstract class TrackingSettingsBase : DeviceSettingsSectionBase
    {
        #region Constructor

        /// <summary>
        /// Current data starts as a copy of the defaults: gain 600, both phase compensations -29.25
        /// and threshold 0.0000001.
        /// </summary>
        protected internal TrackingSettingsBase()
            : base(DeviceSettingsSectionIDs.NanoTrakTrackingSettings, DeviceSettingsUseType.UseEitherSettings, "TrackingSettings")
        {
            _baseDefaults = new MiscTrackingSettingsData()
            {
                LoopGain = 600,
                HorzPhaseCompensation = -29.25M,
                VertPhaseCompensation = -29.25M,
                TrackThreshold = 0.0000001M,
            };
            _baseData = _baseDefaults;
        }

        /// <summary>
        /// Defaults are rebuilt from the same constants rather than taken from source; only
        /// _baseData is copied.
        /// </summary>
        protected internal TrackingSettingsBase(TrackingSettingsBase source)
            : base(DeviceSettingsSectionIDs.NanoTrakTrackingSettings, DeviceSettingsUseType.UseEitherSettings, "TrackingSettings")
        {
            _baseDefaults = new MiscTrackingSettingsData()
            {
                LoopGain = 600,
                HorzPhaseCompensation = -29.25M,
                VertPhaseCompensation = -29.25M,
                TrackThreshold = 0.0000001M,
            };
            _baseData = source._baseData;
        }

        /// <summary>
        /// Accepts any TrackingSettingsBase, even a different derived type, and copies only
        /// _baseData; a source of another type is ignored without error.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            if (source is TrackingSettingsBase s)
            {
                _baseData = s._baseData;
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// In this class these two fields are assigned only by InitialiseDefaultLUT.
        /// </summary>
        protected decimal ArrayElement1;
        protected decimal ArrayElement2;
        protected MiscTrackingSettingsData _baseData;
        protected MiscTrackingSettingsData _baseDefaults;

        /// <summary>
        /// Compare relies on the default struct Equals, so all four fields take part in the
        /// comparison.
        /// </summary>
        protected internal struct MiscTrackingSettingsData
        {
            public int LoopGain;
            public decimal HorzPhaseCompensation;
            public decimal VertPhaseCompensation;
            public decimal TrackThreshold;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The properties write straight into _baseData with no range check.
        /// </summary>
        public int LoopGain
        {
            get => _baseData.LoopGain;
            set => _baseData.LoopGain = value;
        }

        public decimal HorzPhaseCompensation
        {
            get => _baseData.HorzPhaseCompensation;
            set => _baseData.HorzPhaseCompensation = value;
        }

        public decimal VertPhaseCompensation
        {
            get => _baseData.VertPhaseCompensation;
            set => _baseData.VertPhaseCompensation = value;
        }

        public decimal TrackThreshold
        {
            get => _baseData.TrackThreshold;
            set => _baseData.TrackThreshold = value;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Sets the two array elements to 5.0 and 4.9; derived classes can override this.
        /// </summary>
        protected virtual void InitialiseDefaultLUT()
        {
            ArrayElement1 = 5.0M;
            ArrayElement2 = 4.9M;
        }

        #endregion

        #region Logging

        /// <summary>
        /// Get key device unique values and put them into the supplied dictionary.
        /// This will be used in a message sent to the EventLog when certain operations occur such
        /// as device connected/disconnected/moved etc.
        /// </summary>
        /// <param name="logCollection"></param>
        /// <param name="overload"> </param>
        /// <remarks>
        /// This function should be implemented for each settings type.
        /// </remarks>
        public override void LogSettings(System.Collections.Generic.Dictionary<string, object> logCollection,
            bool overload)
        {
            // When overload is true nothing is added to logCollection.
            if (!overload)
            {
                logCollection.AddOrReplace("LoopGain", _baseData.LoopGain);
                logCollection.AddOrReplace("TrackThreshold", _baseData.TrackThreshold);
                logCollection.AddOrReplace("HorzPhaseCompensation", _baseData.HorzPhaseCompensation);
                logCollection.AddOrReplace("VertPhaseCompensation", _baseData.VertPhaseCompensation);
            }
        }

        #endregion

        #region IConfigNodeBase Functions

        /// <summary>
        /// Reads the settings from the supplied XmlElement.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="data"> </param>
        /// <param name="defaults"> </param>
        /// <returns></returns>
        protected internal virtual bool ReadSettings(XmlElement xmlElement, ref MiscTrackingSettingsData data,
            MiscTrackingSettingsData defaults)
        {
            // When no child named by Name is found, data is left unchanged and false is returned,
            // so the caller can tell the section was absent.
            var miscTrackingInitParamsElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (miscTrackingInitParamsElement != null)
            {
                data.LoopGain = ReadValue(miscTrackingInitParamsElement, "LoopGain", defaults.LoopGain);
                data.TrackThreshold = ReadValue(miscTrackingInitParamsElement, "TrackThreshold", defaults.TrackThreshold);
                data.HorzPhaseCompensation = ReadValue(miscTrackingInitParamsElement, "HorzPhaseCompensation",
                    defaults.HorzPhaseCompensation);
                data.VertPhaseCompensation = ReadValue(miscTrackingInitParamsElement, "VertPhaseCompensation",
                    defaults.VertPhaseCompensation);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the settings into the supplied Xml element.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="data"> </param>
        /// <param name="defaults"> </param>
        /// <returns></returns>
        protected internal virtual void WriteSettings(XmlElement xmlElement, MiscTrackingSettingsData data,
            MiscTrackingSettingsData defaults)
        {
            // Passes true here, where ReadSettings passes false. TrackThreshold is written with 10
            // as its last argument where the other fields use 4; its default of 0.0000001 has
            // seven decimal places.
            var miscTrackingInitParamsElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (miscTrackingInitParamsElement != null)
            {
                WriteValue(miscTrackingInitParamsElement, "LoopGain", data.LoopGain, defaults.LoopGain, 4);
                WriteValue(miscTrackingInitParamsElement, "TrackThreshold", data.TrackThreshold, defaults.TrackThreshold,
                    10);
                WriteValue(miscTrackingInitParamsElement, "HorzPhaseCompensation", data.HorzPhaseCompensation,
                    defaults.HorzPhaseCompensation, 4);
                WriteValue(miscTrackingInitParamsElement, "VertPhaseCompensation", data.VertPhaseCompensation,
                    defaults.VertPhaseCompensation, 4);
            }
        }

        /// <summary>
        /// Returns true only when every field of data equals the matching field of defaults.
        /// </summary>
        protected internal virtual bool Compare(MiscTrackingSettingsData data, MiscTrackingSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        /// <summary>
        /// Copies the defaults struct, so later property edits do not alter _baseDefaults.
        /// </summary>
        protected internal virtual void ResetSettings()
        {
            _baseData = _baseDefaults;
        }

        /// <summary>
        /// Returns a copy of the struct; changing the returned value does not change this section.
        /// </summary>
        internal MiscTrackingSettingsData MiscData()
        {
            return _baseData;
        }

        #endregion
    }
}
