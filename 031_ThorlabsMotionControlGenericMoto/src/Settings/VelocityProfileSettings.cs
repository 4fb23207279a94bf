/*
 * Public view over velocity-profile settings. Jerk passes straight through. Profile casts between
 * ProfileTypes and the wrapped object's MOT_VelocityProfileModes by number, and ProfileStr gives
 * the StringValue text of that profile.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.PrivateInternal.Motor;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public class VelocityProfileSettings : DeviceSettingsSectionBase
    {
        #region Fields
        private PrivateInternal.Motor.VelocityProfileSettings _internal;
        #endregion

        #region Constructor
        /// <summary>
        /// The base class receives the wrapped settings' UseType.
        /// </summary>
        internal VelocityProfileSettings(PrivateInternal.Motor.VelocityProfileSettings settings):base(settings.UseType)
        {
            this._internal = settings;  
          }
        #endregion

        #region Properties
        public UInt32 Jerk
        {
            get { return this._internal.Jerk; }
            set { this._internal.Jerk = value; }   
        }

        public String ProfileStr
        {
            get { return EnumAttribute.GetStringValue(this.Profile); }
        }
        public ProfileTypes Profile
        {
            // The values are 0 and 2 with no 1, so a stored 1 comes back as an unnamed
            // ProfileTypes value.
            get { return (ProfileTypes)this._internal.Profile; }
            set { this._internal.Profile = (PrivateInternal.Motor.VelocityProfileSettings.MOT_VelocityProfileModes)value; }   
        }
        #endregion

        #region Public Methods
        public override Dictionary<String, Object> PropertyList() { return this._internal.PropertyList(); }
        #endregion

        #region Enums
        /// <summary>
        /// The numbers must match MOT_VelocityProfileModes, because Profile casts between the two
        /// enums.
        /// </summary>
        public enum ProfileTypes
        {
            [StringValue("Trapezoid")]
            Trapezoid = 0,
            [StringValue("SCurve")]
            SCurve = 2
        }
        #endregion
    }
}
