/*
 * Holds a piezo amplifier-output settings section, a mode plus forward and reverse amplitudes, on
 * the generic StdDeviceSettings base, which provides the _data and _defaults fields used here.
 * Both constructors set defaults of BothDirections with both amplitudes at 100 and start _data as
 * a copy of them. ReadSettings and WriteSettings find the child element named after the section
 * and pass it to the public FromParentElement and ToParentElement methods, which work on an
 * element the caller has already located. Copy, Clone, ResetSettings and Data move the struct by
 * value, so no two instances share working values.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    public class AmpOutSettingsItem : StdDeviceSettings<AmpOutSettingsItem.AmpOutParametersData>
    {
        /// <summary>
        /// Mode
        /// </summary>
        public enum PZ_AmpOutMode : ushort
        {
            /// <summary>
            /// The enum's default value 0 has no name here; the constructors give Mode a named
            /// value.
            /// </summary>
            BothDirections = 1,
            OneOutputPerDirection = 2
        };

        #region destructure
        /// <summary>
        /// Value type: assignments between _data, _defaults and other instances copy all three
        /// fields.
        /// </summary>
        public struct AmpOutParametersData
        {
            public PZ_AmpOutMode Mode;
            public int ForwardAmplitude;
            public int ReverseAmplitude;
        }
        #endregion

        internal AmpOutSettingsItem() : base(DeviceSettingsSectionIDs.PiezoAmpOutSettings, DeviceSettingsUseType.OnlyUseDeviceSettings, "PiezoAmpOutSettings", ReadWriteOptions.All)
        {
            _defaults = new AmpOutParametersData
            {
                Mode = PZ_AmpOutMode.BothDirections,
                ForwardAmplitude = 100,
                ReverseAmplitude = 100
            };
            _data = _defaults;
        }

        /// <summary>
        /// Base arguments repeat the parameterless constructor's literals rather than coming from
        /// source; of source's state only _data is copied.
        /// </summary>
        internal AmpOutSettingsItem(AmpOutSettingsItem source) : base(DeviceSettingsSectionIDs.PiezoAmpOutSettings, DeviceSettingsUseType.OnlyUseDeviceSettings, "PiezoAmpOutSettings", ReadWriteOptions.All)
        {
			_defaults = new AmpOutParametersData
			{
				Mode = PZ_AmpOutMode.BothDirections,
				ForwardAmplitude = 100,
				ReverseAmplitude = 100
			};
			_data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // No base.Copy call is made here; a null source or one of another type leaves _data
            // unchanged.
            var ampOutSettings = source as AmpOutSettingsItem;
            if (ampOutSettings != null)
            {
                _data = ampOutSettings._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new AmpOutSettingsItem(this);
        }

		#region properties
		public PZ_AmpOutMode Mode { get { return _data.Mode; } set { _data.Mode = value; } }
		public int ForwardAmplitude { get { return _data.ForwardAmplitude; } set { _data.ForwardAmplitude = value; } }
		public int ReverseAmplitude { get { return _data.ReverseAmplitude; } set { _data.ReverseAmplitude = value; } }
		#endregion

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("Mode", _data.Mode);
                logCollection.AddOrReplace("ForwardAmplitude", _data.ForwardAmplitude);
                logCollection.AddOrReplace("ReverseAmplitude", _data.ReverseAmplitude);
            }
        }

		protected internal override bool ReadSettings(XmlElement xmlElement, ref AmpOutParametersData data, AmpOutParametersData defaults, bool overrideSettings)
        {
            // Returns true only when the child element named Name exists; otherwise nothing is
            // read and false is returned.
            var element = XmlUtilities.GetChildElement(xmlElement, Name, false);

            if (element != null)
            {
                ReadSettingsFromParentElement(element, ref data, defaults);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reads straight from the element passed in, with no child lookup, so a caller must pass
        /// the section element itself; ReadSettings does so after finding it.
        /// </summary>
        public void ReadSettingsFromParentElement(XmlElement parent, ref AmpOutParametersData data, AmpOutParametersData defaults)
        {
            _data.Mode = ReadValue(parent, "Mode", defaults.Mode);
            _data.ForwardAmplitude = ReadValue(parent, "ForwardAmplitude", defaults.ForwardAmplitude);
            _data.ReverseAmplitude = ReadValue(parent, "ReverseAmplitude", defaults.ReverseAmplitude);
        }

		protected internal override void WriteSettings(XmlElement xmlElement, AmpOutParametersData data, AmpOutParametersData defaults, bool overrideSettings)
        {
            var element = XmlUtilities.GetChildElement(xmlElement, Name, true);

            if (element != null)
            {
                WriteSettingsToParentElement(element, data, defaults);
            }
        }

        /// <summary>
        /// Writes straight into the element passed in; WriteSettings passes the section child it
        /// obtained, and any other caller must pass that child too.
        /// </summary>
        public void WriteSettingsToParentElement(XmlElement parent, AmpOutParametersData data, AmpOutParametersData defaults)
        {
            WriteValue(parent, "Mode", data.Mode, defaults.Mode);
            WriteValue(parent, "ForwardAmplitude", data.ForwardAmplitude, defaults.ForwardAmplitude);
            WriteValue(parent, "ReverseAmplitude", data.ReverseAmplitude, defaults.ReverseAmplitude);
        }

        #region ChanState specific
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

		protected internal override bool Compare(AmpOutParametersData data, AmpOutParametersData defaults)
		{
			// ValueType.Equals on the struct, so mode and both amplitudes must all match for true.
			return data.Equals(defaults);
		}

		internal AmpOutParametersData Data()
		{
			// Returns a copy; editing it does not change this instance.
			return _data;
		}
		#endregion
	}
}
