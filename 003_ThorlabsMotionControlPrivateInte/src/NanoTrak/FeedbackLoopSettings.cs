/*
 * Holds the proportional term, integral term and feedback mode for each of two channels as one
 * struct record, plus a separate default record that ResetSettings copies back. The properties
 * edit fields of the current record in place. Copy, Clone and the copy constructor carry over only
 * the current record, never the defaults. ReadSettings fills the record from a child XML group,
 * passing each default as the fallback. WriteSettings emits the same six element names, and
 * LogSettings uses them as keys. Compare reports whether a record equals the defaults using struct
 * value equality.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;


namespace Thorlabs.MotionControl.PrivateInternal.NanoTrak
{
    public class FeedbackLoopSettings : StdDeviceSettings<FeedbackLoopSettings.FeedbackLoopSettingsData>
    {   
        #region Enumerations
        /// <summary>
        /// Possible values to pass to select a NanoTrak Feedback Mode.
        /// </summary>
        public enum  KNA_FeedbackModeTypes : short
        {
	        /// <summary>
	        /// Zero is the undefined mode; the constructors start both channels at PZ_OpenLoop (1),
	        /// not at this value.
	        /// </summary>
	        PZ_ControlModeUndefined	=	 0x0000 ,
	        PZ_OpenLoop	            =	 0x0001 ,
	        PZ_CloseLoop	        =	 0x0002 ,
	        PZ_OpenLoopSmooth	    =	 0x0003 ,
	        PZ_CloseLoopSmooth	    =	 0x0004 ,
        }


        /// <summary>
        /// Possible NanoTrak Channels.
        /// </summary>
        public enum KNA_Channels : short
        { 
            KNA_Channel1 = 0x0001,
            KNA_Channel2 = 0x0002,
        }
        #endregion  

        #region Structures
        /// <summary>
        /// A value type, so assigning it, returning it from Data() or passing it by value copies
        /// all six fields, and _data and _defaults never share state.
        /// </summary>
        public struct FeedbackLoopSettingsData
        {
            public short ProportionalTerm1;
            public short IntegralTerm1;
            public KNA_FeedbackModeTypes FeedbackMode1;

            public short ProportionalTerm2;
            public short IntegralTerm2;
            public KNA_FeedbackModeTypes FeedbackMode2;
        }


        #endregion

        #region Construction
        public FeedbackLoopSettings()
            : base(DeviceSettingsSectionIDs.PiezoFeedbackSettings, DeviceSettingsUseType.UseEitherSettings, "FeedbackLoopSettings", ReadWriteOptions.All)
        {
            // Both terms start at 100 and both channels start in open-loop mode; because the
            // record is a struct, each assignment gives _data its own copy of these values.
            _defaults = _data = new FeedbackLoopSettingsData
            {
                ProportionalTerm1 = 100,
                IntegralTerm1 = 100,
                FeedbackMode1 = KNA_FeedbackModeTypes.PZ_OpenLoop,

                ProportionalTerm2 = 100,
                IntegralTerm2 = 100,
                FeedbackMode2 = KNA_FeedbackModeTypes.PZ_OpenLoop,
            };

            _data = _defaults;
        }


        /// <summary>
        /// Copy constructor behind Clone: the defaults are rebuilt rather than taken from source,
        /// and only the current record is copied, so a clone of an edited instance still resets to
        /// 100/100/open-loop.
        /// </summary>
        internal FeedbackLoopSettings(FeedbackLoopSettings source)
            : base(DeviceSettingsSectionIDs.PiezoFeedbackSettings, DeviceSettingsUseType.UseEitherSettings, "FeedbackLoopSettings", ReadWriteOptions.All)
        {
            _defaults = _data = new FeedbackLoopSettingsData
            {
                ProportionalTerm1 = 100,
                IntegralTerm1 = 100,
                FeedbackMode1 = KNA_FeedbackModeTypes.PZ_OpenLoop,

                ProportionalTerm2 = 100,
                IntegralTerm2 = 100,
                FeedbackMode2 = KNA_FeedbackModeTypes.PZ_OpenLoop,
            };
           
            _data = source._data;
        }

        #endregion

        #region DeviceSettingsSection members      
        internal override void Copy(DeviceSettingsSectionBase source)
        {   
            // A null source or a section of another type makes the cast yield null, and Copy then
            // returns with _data unchanged and no error.
            var feedbackLoopSettings = source as FeedbackLoopSettings;
            if (feedbackLoopSettings != null)
            {   
                _data = feedbackLoopSettings._data;
            }
        }
        internal override DeviceSettingsSectionBase Clone()
        {
            return new FeedbackLoopSettings(this);
        }

        #region Properties

        /// <summary>
        /// The setters write straight into the _data field; this modifies the stored record only
        /// because _data is a field and not a property returning a copy.
        /// </summary>
        public short ProportionalTerm1
        {
            get { return _data.ProportionalTerm1; }
            set { _data.ProportionalTerm1 = value; }
        }
        public short IntegralTerm1
        {
            get { return _data.IntegralTerm1; }
            set { _data.IntegralTerm1 = value; }
        }
        public KNA_FeedbackModeTypes FeedbackMode1
        {
            get { return _data.FeedbackMode1; }
            set { _data.FeedbackMode1 = value; }
        }


        public short ProportionalTerm2
        {
            get { return _data.ProportionalTerm2; }
            set { _data.ProportionalTerm2 = value; }
        }
        public short IntegralTerm2
        {
            get { return _data.IntegralTerm2; }
            set { _data.IntegralTerm2 = value; }
        }

        public KNA_FeedbackModeTypes FeedbackMode2
        {
            get { return _data.FeedbackMode2; }
            set { _data.FeedbackMode2 = value; }
        }

        #endregion

        /// <summary>
        /// Nothing is logged when overload is true. The keys follow the XML element names
        /// (IntegralIndex1, ProportionalIndex1 and so on) rather than the property names, and
        /// AddOrReplace lets later entries overwrite earlier ones.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("FeedbackMode1", _data.FeedbackMode1);
                logCollection.AddOrReplace("IntegralIndex1", _data.IntegralTerm1);
                logCollection.AddOrReplace("ProportionalIndex1", _data.ProportionalTerm1);

                logCollection.AddOrReplace("FeedbackMode2", _data.FeedbackMode2);
                logCollection.AddOrReplace("IntegralIndex2", _data.IntegralTerm2);
                logCollection.AddOrReplace("ProportionalIndex2", _data.ProportionalTerm2);
            }
        }

        /// <summary>
        /// Returns false and leaves data untouched when no matching group exists; otherwise all six
        /// fields are overwritten, with the matching field of defaults passed to ReadValue as each
        /// fallback.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref FeedbackLoopSettingsData data, FeedbackLoopSettingsData defaults, bool overrideSettings)
        {           
            XmlElement group = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (group != null)
            {
                data.FeedbackMode1 = ReadValue(group, "FeedbackMode1", defaults.FeedbackMode1);
                data.IntegralTerm1 = ReadValue(group, "IntegralIndex1", defaults.IntegralTerm1);
                data.ProportionalTerm1 = ReadValue(group, "ProportionalIndex1", defaults.ProportionalTerm1);

                data.FeedbackMode2 = ReadValue(group, "FeedbackMode2", defaults.FeedbackMode2);
                data.IntegralTerm2 = ReadValue(group, "IntegralIndex2", defaults.IntegralTerm2);
                data.ProportionalTerm2 = ReadValue(group, "ProportionalIndex2", defaults.ProportionalTerm2);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same six element names that ReadSettings reads, so any rename must be made on
        /// both sides for saved files to load back.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, FeedbackLoopSettingsData data, FeedbackLoopSettingsData defaults, bool overrideSettings)
        {           
            XmlElement group = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (group != null)
            {
                WriteValue(group, "FeedbackMode1", data.FeedbackMode1, defaults.FeedbackMode1);
                WriteValue(group, "IntegralIndex1", data.IntegralTerm1, defaults.IntegralTerm1);
                WriteValue(group, "ProportionalIndex1", data.ProportionalTerm1, defaults.ProportionalTerm1);

                WriteValue(group, "FeedbackMode2", data.FeedbackMode2, defaults.FeedbackMode2);
                WriteValue(group, "IntegralIndex2", data.IntegralTerm2, defaults.IntegralTerm2);
                WriteValue(group, "ProportionalIndex2", data.ProportionalTerm2, defaults.ProportionalTerm2);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }
        /// <summary>
        /// Struct Equals compares every field by value; with the default record, changing just one
        /// term from 100 to 101 makes this return false.
        /// </summary>
        protected internal override bool Compare(FeedbackLoopSettingsData data, FeedbackLoopSettingsData defaults)
        {
            return data.Equals(defaults);
        }
        #endregion

        /// <summary>
        /// Returns the record by value, so the caller's changes to it do not reach this section.
        /// </summary>
        internal FeedbackLoopSettingsData Data()
        {
            return _data;
        }
    }
}
