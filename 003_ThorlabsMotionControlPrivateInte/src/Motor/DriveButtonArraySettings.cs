/*
 * Holds four drive button velocities for a motor, stored as a settings section read from and
 * written to an XML child element named "DriveArray". When no velocities are set, defaults are
 * derived lazily during ReadSettings from the smaller of the physical maximum continuous velocity
 * and the control default maximum velocity, split into quarter steps. The section keeps references
 * to the PhysicalSettings and ControlSettings objects it was built with, and its copy constructor
 * and Copy share those references rather than duplicating them. The Velocities array, the four
 * single properties and Initialize all write the same stored struct.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.PrivateInternal.Internal;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /// <summary>
    /// List of drive buttons that will be used by Motor UI dialogs.
    /// </summary>
    public class DriveButtonArraySettings : StdDeviceSettings<DriveButtonArraySettings.DriveButtonArraySettingsData>
    {
        #region local variables
        /// <summary>
        /// Supplies MaxContinuousVel for CheckDefaults; if null, the derived defaults are all zero.
        /// </summary>
        private PhysicalSettings _physicalSettings;
        /// <summary>
        /// Supplies DefMaxVel; CheckDefaults reads it only when _physicalSettings is non-null.
        /// </summary>
        private ControlSettings _controlSettings;

        /// <summary>
        /// A value-type struct, so assigning _data or _defaults copies all four velocities at once.
        /// </summary>
        public struct DriveButtonArraySettingsData
        {
            public decimal Velocity1;
            public decimal Velocity2;
            public decimal Velocity3;
            public decimal Velocity4;
        }
        #endregion



        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="physicalSettings"><see cref="PhysicalSettings"/></param>
        /// <param name="controlSettings"><see cref="ControlSettings"/></param>
        internal DriveButtonArraySettings(PhysicalSettings physicalSettings, ControlSettings controlSettings)
            : base
              (
                DeviceSettingsSectionIDs.DriveArraySettings,
                DeviceSettingsSectionBase.DeviceSettingsUseType.OnlyUseFileSettings,
                "DriveArray",
                ReadWriteOptions.All
              )
        {
            // Both references are stored as given; defaults are not derived here, since
            // CheckDefaults computes them later during ReadSettings.
            _controlSettings = controlSettings;
            _physicalSettings = physicalSettings;
            _defaults = new DriveButtonArraySettingsData()
            {
                Velocity1 = 0,
                Velocity2 = 0,
                Velocity3 = 0,
                Velocity4 = 0
            };
            // Starts at zero, so IsInitialized reports false until velocities are read or set.
            _data = _defaults;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">Source object.</param>
        internal DriveButtonArraySettings(DriveButtonArraySettings source)
            : base
            (
                DeviceSettingsSectionIDs.DriveArraySettings,
                DeviceSettingsSectionBase.DeviceSettingsUseType.OnlyUseFileSettings,
                "DriveArray",
                ReadWriteOptions.All
            )
        {
            // The new object shares the same physical and control settings objects as the source.
            _controlSettings = source._controlSettings;
            _physicalSettings = source._physicalSettings;
            // Defaults are reset to zero rather than copied, so this object derives them again on
            // its next ReadSettings.
            _defaults = new DriveButtonArraySettingsData()
            {
                Velocity1 = 0,
                Velocity2 = 0,
                Velocity3 = 0,
                Velocity4 = 0
            };
            _data = source._data;
        }

        /// <summary>
        /// Copy to this object.
        /// </summary>
        /// <param name="source">Source object.</param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            DriveButtonArraySettings src = source as DriveButtonArraySettings;
            if (src != null)
            {
                // The dependency references are repointed as well as the data, so later derived
                // defaults use the source's limits.
                _controlSettings = src._controlSettings;
                _physicalSettings = src._physicalSettings;
                _data = src._data;
            }
        }

        /// <summary>
        /// Clone this object.
        /// </summary>
        /// <returns><see cref="DeviceSettingsSectionBase"/></returns>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new DriveButtonArraySettings(this);
        }

        #region Device Settings

        public decimal[] Velocities
        {
            get
            {
                // Builds a fresh array on each call, so writing into the returned array does not
                // change the stored values.
                return new []{_data.Velocity1, _data.Velocity2, _data.Velocity3, _data.Velocity4};
            }
            set
            {
                // Needs at least four elements: a shorter array throws IndexOutOfRangeException, a
                // null one throws NullReferenceException, and any extra elements are ignored.
                _data.Velocity1 = value[0];
                _data.Velocity2 = value[1];
                _data.Velocity3 = value[2];
                _data.Velocity4 = value[3];
            }
        }

        #endregion

        #region DeviceSettingsSectionBase implementation

        /// <summary>
        /// Log our settings to the provided log collection.
        /// </summary>
        /// <param name="logCollection"><see cref="Dictionary<string, object>"/> of settings to be logged.</param>
        /// <param name="overload">When <c>true</c> add "overload" to the name of the device being logged.</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("Velocity1", _data.Velocity1);
                logCollection.AddOrReplace("Velocity2", _data.Velocity2);
                logCollection.AddOrReplace("Velocity3", _data.Velocity3);
                logCollection.AddOrReplace("Velocity4", _data.Velocity4);
            }
        }

        /// <summary>
        /// Derives defaults only while the Velocity1 default is zero and returns true when it did.
        /// Example: MaxContinuousVel 2.0 and DefMaxVel 1.0 give a maximum of 1.0, so defaults
        /// become 0.25, 0.5, 0.75 and 1.0. If the maximum works out to zero the defaults stay zero,
        /// and the derivation repeats on every call.
        /// </summary>
        private bool CheckDefaults()
        {
            if (_defaults.Velocity1 == 0)
            {
                decimal maxVelocity = 0;
                if (_physicalSettings != null)
                {
                    // Taking the lower of the two limits keeps the fastest button within both of
                    // them.
                    maxVelocity = Math.Min(_physicalSettings.MaxContinuousVel, _controlSettings.DefMaxVel);
                }

                _defaults.Velocity1 = maxVelocity * 0.25M;
                _defaults.Velocity2 = maxVelocity * 0.5M;
                _defaults.Velocity3 = maxVelocity * 0.75M;
                _defaults.Velocity4 = maxVelocity;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parse xml to get our settings.
        /// </summary>
        /// <param name="xmlElement">xml section that contains our settings information.</param>
        /// <param name="data">Current settings</param>
        /// <param name="defaults">Default settings</param>
        /// <param name="overrideSettings">When set all members are updated with a value either from settings or default</param>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref DriveButtonArraySettingsData data, DriveButtonArraySettingsData defaults, bool overrideSettings)
        {
            // Freshly derived defaults replace the passed-in defaults, so values missing from the
            // XML fall back to the derived velocities.
            if (CheckDefaults())
            {
                defaults = _defaults;
            }

            // The false argument means a missing element is not created while reading.
            XmlElement element = xmlElement.GetChildElement(Name, false);
            if (element != null)
            {
                data.Velocity1 = ReadValue<decimal>(element, "Velocity1", defaults.Velocity1);
                data.Velocity2 = ReadValue<decimal>(element, "Velocity2", defaults.Velocity2);
                data.Velocity3 = ReadValue<decimal>(element, "Velocity3", defaults.Velocity3);
                data.Velocity4 = ReadValue<decimal>(element, "Velocity4", defaults.Velocity4);

                return true;
            }

            // With no element, data is still filled from the defaults, and the false return
            // reports that nothing came from XML.
            data.Velocity1 = defaults.Velocity1;
            data.Velocity2 = defaults.Velocity2;
            data.Velocity3 = defaults.Velocity3;
            data.Velocity4 = defaults.Velocity4;
            return false;
        }


        /// <summary>
        /// Write our settings to XML.
        /// </summary>
        /// <param name="xmlElement">xml section that will hold our our settings.</param>
        /// <param name="data">Current data</param>
        /// <param name="defaults">Default settings</param>
        /// <param name="overrideSettings">When set then write all information.</param>
        protected internal override void WriteSettings(XmlElement xmlElement, DriveButtonArraySettingsData data, DriveButtonArraySettingsData defaults, bool overrideSettings)
        {
            // The true argument creates the child element when it is absent.
            XmlElement element = xmlElement.GetChildElement(Name, true);
            if (element != null)
            {
                WriteValue(element, "Velocity1", data.Velocity1, defaults.Velocity1);
                WriteValue(element, "Velocity2", data.Velocity2, defaults.Velocity2);
                WriteValue(element, "Velocity3", data.Velocity3, defaults.Velocity3);
                WriteValue(element, "Velocity4", data.Velocity4, defaults.Velocity4);
            }
        }

        /// <summary>
        /// Reset all settings back to factory defaults.
        /// </summary>
        protected internal override void ResetSettings()
        {
            // Restores the derived defaults if CheckDefaults has already filled them, otherwise
            // all zeros.
            _data = _defaults;
        }


        /// <summary>
        /// Compare current data to provided data.
        /// </summary>
        /// <param name="data">Data being compared to current data.</param>
        /// <param name="defaults">Default data</param>
        /// <returns></returns>
        protected internal override bool Compare(DriveButtonArraySettingsData data, DriveButtonArraySettingsData defaults)
        {
            // Compares the two supplied structs with each other field by field through the
            // struct's default equality; _data takes no part.
            return data.Equals(defaults);
        }

        internal DriveButtonArraySettingsData Data()
        {
            return _data;
        }

        #endregion

        #region public methods
        public decimal Velocity1
        {
            get { return _data.Velocity1; }
            set { _data.Velocity1 = value; }
        }

        public decimal Velocity2
        {
            get { return _data.Velocity2; }
            set { _data.Velocity2 = value; }
        }

        public decimal Velocity3
        {
            get { return _data.Velocity3; }
            set { _data.Velocity3 = value; }
        }

        public decimal Velocity4
        {
            get { return _data.Velocity4; }
            set { _data.Velocity4 = value; }
        }

        /// <summary>
        /// Only Velocity1 is checked; the other three velocities may be zero or negative while this
        /// still returns true.
        /// </summary>
        public Boolean IsInitialized()
        {
            return _data.Velocity1 > 0;
        }

        /// <summary>
        /// Sets all four velocities in one call with no check on their order or sign.
        /// </summary>
        public void Initialize(Decimal v1, Decimal v2, Decimal v3, Decimal v4)
        {
            _data.Velocity1 = v1;
            _data.Velocity2 = v2;
            _data.Velocity3 = v3;
            _data.Velocity4 = v4;
        }

        #endregion
    }
}
