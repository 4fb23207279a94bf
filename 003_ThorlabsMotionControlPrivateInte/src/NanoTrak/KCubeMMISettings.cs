using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.NanoTrak
{
    /// <summary>
    /// Holds HC MMI settings
    /// </summary>
    public class KCubeMMISettings : StdDeviceSettings<KCubeMMISettings.KCubeMMISettingsData>
    {

        #region Structures

        /// <summary>
        /// Settings structure retuned by the service.
        /// </summary>
        public struct KCubeMMISettingsData
        {
            /// <summary>
            /// The rate at which the potentiometer scrolls. 
            /// </summary>
            public KNA_WheelAdjustRate WheelAdjustRate;

            /// <summary>
            /// The brightness of the hc display. Value provided as a percentage.
            /// </summary>
            public ushort DisplayIntensity;
        };

        /// <summary>
        /// KNA_WheelAdjustRate denotes the wheel adjust rate.
        /// </summary>
        public enum KNA_WheelAdjustRate : ushort
        {
            /// <summary>
            /// The kna wm low.
            /// </summary>
            KNA_WM_Low,

            /// <summary>
            /// The kna wm medium.
            /// </summary>
            KNA_WM_Medium,

            /// <summary>
            /// The kna wm high.
            /// </summary>
            KNA_WM_High
        };





        #endregion // Structures




        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="KCubeMMISettings" /> class.
        /// MMI setting for the KCube labelled MMI.
        /// </summary>
        internal KCubeMMISettings()
            : base(
                DeviceSettingsSectionIDs.KCubeMMI,
                DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings,
                "KCubeMMI",
                ReadWriteOptions.All)

        {
            // Every instance gets these defaults. WriteSettings compares against them to decide
            // which values get written.
            _defaults = new KCubeMMISettingsData
            {
                WheelAdjustRate = KNA_WheelAdjustRate.KNA_WM_Medium,
                DisplayIntensity = 60
            };

            // KCubeMMISettingsData is a struct, so this copies the defaults and edits to _data
            // never reach them.
            _data = _defaults;
        }

        
        internal KCubeMMISettings(KCubeMMISettings source)
            : base(
                DeviceSettingsSectionIDs.KCubeMMI,
                DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings,
                "KCubeMMI",
                ReadWriteOptions.All)
        {
            _defaults = new KCubeMMISettingsData
            {
                WheelAdjustRate = KNA_WheelAdjustRate.KNA_WM_Medium,
                DisplayIntensity = 60
            };

            // Only the data is copied from the source, and as a value. Each copy keeps its own
            // freshly built defaults.
            _data = source._data;
        }

        #endregion // Constructors
        #region InternalMethods
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // No base Copy is called. When the source is a different type, nothing changes.
            var settings = source as KCubeMMISettings;

            if (settings != null)
            {
                _data = settings._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new KCubeMMISettings(this);
        }
        #endregion // InternalMethods


        #region Public Properties and Methods

        /// <summary>
        /// Gets or sets the wheel adjust rate. This is associated with speed at which the potentiometer control scrolls.
        /// </summary>
        /// <value>
        /// The wheel adjust rate.
        /// </value>
        public KNA_WheelAdjustRate WheelAdjustRate { get { return _data.WheelAdjustRate; } set { _data.WheelAdjustRate = value; } }

        /// <summary>
        /// Gets or sets the brightness of the display. Provide value as a percentage.
        /// </summary>
        /// <value>
        /// The display intensity.
        /// </value>
        public ushort DisplayIntensity { get { return _data.DisplayIntensity; } set { _data.DisplayIntensity = value; } }

        /// <summary>
        ///     Log the settings for this object. Device settings are processed from PRIVATE_DeviceSettings_Changed. Normal
        ///     settings can be processed by overriding this method.
        /// </summary>
        /// <param name="logCollection">
        ///     Collection holding the settings as name-value pairs (eg "Text Speed", 15.2 ). Insert new
        ///     entries as base.LogSetting(logCollection)
        ///     so that the base values appear first in the collection order. Use
        ///     <see cref="DictionaryExtensions.AddOrReplace{TKey,TValue}" /> to add new log entries.
        /// </param>
        /// <param name="overload">
        ///     True if in override mode, False if in normal mode. The override setting can affect how
        ///     settings are processed.
        /// </param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // In override mode no MMI values are logged, and unlike the tracking section no base
            // entries are added either.
            if (!overload)
            {
                logCollection.AddOrReplace("WheelAdjustRate", _data.WheelAdjustRate);
                logCollection.AddOrReplace("DisplayIntensity", _data.DisplayIntensity);
            }
        }
        #endregion // Public properties and methods

        #region Private/Protected methods (DeviceSettingsSectionBase/StdDeviceSettings overrides)

        /// <summary>
        /// The overrideSettings flag is not used here, so normal reads and override reads behave
        /// the same. Fields missing from the XML take the passed-in defaults.
        /// </summary>
        protected internal override Boolean ReadSettings(XmlElement xmlElement, ref KCubeMMISettingsData data, KCubeMMISettingsData defaults, Boolean overrideSettings)
        {
            var element = XmlUtilities.GetChildElement(xmlElement, Name);
            if (element != null)
            {
                data.WheelAdjustRate = ReadValue(element, "WheelAdjustRate", defaults.WheelAdjustRate);
                data.DisplayIntensity = ReadValue(element, "DisplayIntensity", defaults.DisplayIntensity);
                return true;
            }

            // When the node is missing, false is returned and data is left untouched.
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, KCubeMMISettingsData data, KCubeMMISettingsData defaults,  bool overrideSettings)
        {
            // Passing true lets GetChildElement create the node as well as look it up, so the
            // writes below have an element to target.
            var element = XmlUtilities.GetChildElement(xmlElement, Name, true);

            if (element != null)
            {
                WriteValue(element, "WheelAdjustRate", data.WheelAdjustRate, defaults.WheelAdjustRate);
                WriteValue(element, "DisplayIntensity", data.DisplayIntensity, defaults.DisplayIntensity);
            }
        }

        protected internal override void ResetSettings()
        {
            // DisplayIntensity goes back to 60 and the wheel rate back to medium.
            _data = _defaults;
        }

        /// <summary>
        /// The struct's field-by-field Equals is used, so two settings objects match only when the
        /// rate and the intensity both match.
        /// </summary>
        protected internal override Boolean Compare(KCubeMMISettingsData data, KCubeMMISettingsData defaults)
        {
            return data.Equals(defaults);
        }
        #endregion // Private/Protected methods (DeviceSettingsSectionBase/StdDeviceSettings overrides)


        #region Internal Members
        internal KCubeMMISettingsData Data()
        {
            return _data;
        }
        #endregion
    }
}
