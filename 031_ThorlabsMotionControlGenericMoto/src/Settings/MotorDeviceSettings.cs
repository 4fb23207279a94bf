using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// This class provides settings as exposed by the TLI c-api.
    /// </summary>
    public class MotorDeviceSettings : DeviceSettings, IMotorDeviceSettings
    {
        /// <summary>
        /// Protected, so only derived classes create instances; _internal is filled in later from
        /// the base class.
        /// </summary>
        protected MotorDeviceSettings()
        {
        }

        private Thorlabs.MotionControl.PrivateInternal.Motor.MotorDeviceSettingsCollection _internal;

        /// <summary>
        /// Resolves lazily because base._internal is set after construction; if it is not a
        /// MotorDeviceSettingsCollection, the result is null and the members that use it throw.
        /// </summary>
        private Thorlabs.MotionControl.PrivateInternal.Motor.MotorDeviceSettingsCollection InternalBaseRef
        {
            get
            {
                if (_internal == null)
                {
                    // The 'as' cast yields null rather than throwing, and because of the null
                    // check above, a null result is tried again on the next access.
                    _internal = base._internal as Thorlabs.MotionControl.PrivateInternal.Motor.MotorDeviceSettingsCollection;
                }

                return _internal;
            }
        }

        /// <summary>
        /// Gets the encoder settings.
        /// </summary>
        /// <value>The encoder settings.</value>
        public virtual EncoderSettings Encoder
        {
            // Every access builds a new wrapper around the same underlying section, so property
            // values are shared but the wrapper objects are not identical; a missing section gives
            // null.
            get { return InternalBaseRef.Encoder() == null ? null : new EncoderSettings(InternalBaseRef.Encoder()); }
        }

        /// <summary>
        /// Gets the home settings.
        /// </summary>
        /// <value>The home settings.</value>
        public virtual HomeSettings Home
        {
            get { return InternalBaseRef.Home() == null ? null : new HomeSettings(InternalBaseRef.Home()); }
        }

        /// <summary>
        /// Gets the jog settings.
        /// </summary>
        /// <value>The jog settings.</value>
        public virtual JogSettings Jog
        {
            get { return InternalBaseRef.Jog() == null ? null : new JogSettings(InternalBaseRef.Jog()); }
        }

        /// <summary>
        /// Gets the control settings.
        /// </summary>
        /// <value>The control settings.</value>
        public virtual ControlSettings Control
        {
            get { return InternalBaseRef.Control() == null ? null : new ControlSettings(InternalBaseRef.Control()); }
        }

        /// <summary>
        /// Gets the limit settings.
        /// </summary>
        /// <value>The limit settings.</value>
        public virtual LimitSettings Limit
        {
            get { return InternalBaseRef.Limit() == null ? null : new LimitSettings(InternalBaseRef.Limit()); }
        }

        /// <summary>
        /// Gets the physical settings.
        /// </summary>
        /// <value>The physical settings.</value>
        public virtual PhysicalSettings Physical
        {
            get { return InternalBaseRef.Physical() == null ? null : new PhysicalSettings(InternalBaseRef.Physical()); }
        }

        /// <summary>
        /// Gets the misc settings.
        /// </summary>
        /// <value>The misc settings.</value>
        public virtual MiscSettings Misc
        {
            get { return InternalBaseRef.Misc() == null ? null : new MiscSettings(InternalBaseRef.Misc()); }
        }

        /// <summary>
        /// Gets the non-device settings.
        /// </summary>
        /// <value>The non-device settings.</value>
        public virtual NonDeviceSettings NonDevice
        {
            get { return InternalBaseRef.NonDeviceSettings() == null ? null : new NonDeviceSettings(InternalBaseRef.NonDeviceSettings()); }
        }

        /// <summary>
        /// Gets the drive array settings - provides individual motor settings for motor devices other than the ones normally exposed in the generic motor device.
        /// </summary>
        /// <value>The motor drive settings array.</value>
        public virtual DriveArraySettings MotorDriveSettingsArray
        {
            get
            {
                if (InternalBaseRef.DriveArraySettings() == null)
                {
                    return null;
                }
                else
                {
                    return new DriveArraySettings(InternalBaseRef.DriveArraySettings());
                }
            }
        }

        /// <summary>
        /// Get or set the Stage ID.
        /// </summary>
        /// <value>The stage ID.</value>
        public StageIDs StageID
        {
            // General() is called with no null check, and the enum casts are unchecked, so
            // StageIDs values must match MOT_StageID.
            get { return (StageIDs) InternalBaseRef.General().StageID; }
            set { InternalBaseRef.General().StageID = (PrivateInternal.Motor.GeneralSettings.StageIDTypes) value; }
        }

        /// <summary>
        /// Gets the StageID string value (read only).
        /// </summary>
        /// <value>The stage ID string.</value>
        public string StageIDStr
        {
            get { return EnumAttribute.GetStringValue(StageID); }
        }

        /// <summary>
        /// Get or set the axis ID.
        /// </summary>
        /// <value>The axis ID.</value>
        public AxisIDs AxisID
        {
            // The same unchecked cast applies, so AxisIDs values must match MOT_AxisID.
            get { return (AxisIDs) InternalBaseRef.General().AxisID; }
            set { InternalBaseRef.General().AxisID = (PrivateInternal.Motor.GeneralSettings.AxisIDTypes) value; }
        }

        /// <summary>
        /// Gets the AxisID string value (read only).
        /// </summary>
        /// <value>The axis ID string representation.</value>
        public string AxisIDStr
        {
            get { return EnumAttribute.GetStringValue(AxisID); }
        }


        /// <summary>
        /// Gets the rotation settings (used for rotary stages).
        /// </summary>
        /// <value>The rotation settings.</value>
        public virtual RotationSettings Rotation
        {
            get { return InternalBaseRef.Rotation() == null ? null : new RotationSettings(InternalBaseRef.Rotation()); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether an encoder is fitted to the device.
        /// </summary>
        /// <value>
        ///   <c>true</c> if an encoder is fitted; otherwise, <c>false</c>.
        /// </value>
        public virtual bool EncoderFitted
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return InternalBaseRef.General().EncoderFitted; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { InternalBaseRef.General().EncoderFitted = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether calibration data can be used.
        /// </summary>
        /// <value>
        ///   <c>true</c> if calibration data can be used; otherwise, <c>false</c>.
        /// </value>
        public virtual bool CanUseCalibrationData
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return InternalBaseRef.General().CanUseCalibrationData; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { InternalBaseRef.General().CanUseCalibrationData = value; }
        }


        /// <summary>
        /// Updates the physical settings.
        /// </summary>
        /// <param name="source">  The source. </param>
        public virtual void UpdatePhysicalSettings(IMotorDeviceSettings source)
        {
        }

        /// <summary>
        /// Gets the basic properties for this setting.
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, Object> PropertyList()
        {
            Dictionary<string, object> propList = new Dictionary<string, object>();
            // Gives an empty list when the settings are not valid, so callers never read the IDs
            // of invalid settings.
            if (IsSettingsValid)
            {
                propList.Add("Name", Name);
                propList.Add("Stage ID", StageID);
                propList.Add("Axis ID", AxisID);
            }
            return propList;
        }

        /// <summary>
        /// A more detailed set of properties containing multiple property lists
        /// </summary>
        /// <returns></returns>
        public override List<DeviceSettingsSectionItems> FullPropertyList()
        {
            List<DeviceSettingsSectionItems> fullList = new List<DeviceSettingsSectionItems>();
            if (IsSettingsValid)
            {
                // The General entry is always marked OnlyUseFileSettings, whatever the sections'
                // own use types are.
                fullList.Add(new DeviceSettingsSectionItems("General", PropertyList(), DeviceSettingsSectionBase.SettingsUseType.OnlyUseFileSettings));
                // Home, Jog and the other sections are used without null checks, so valid settings
                // that lack any of them make this throw; Encoder and NonDevice are left out.
                fullList.Add(new DeviceSettingsSectionItems("Home Settings", Home.PropertyList(), Home.UseType));
                fullList.Add(new DeviceSettingsSectionItems("Jog Settings", Jog.PropertyList(), Jog.UseType));
                fullList.Add(new DeviceSettingsSectionItems("Control Settings", Control.PropertyList(), Control.UseType));
                fullList.Add(new DeviceSettingsSectionItems("Limit Settings", Limit.PropertyList(), Limit.UseType));
                fullList.Add(new DeviceSettingsSectionItems("Physical Settings", Physical.PropertyList(), Physical.UseType));
                fullList.Add(new DeviceSettingsSectionItems("Misc. Settings", Misc.PropertyList(), Misc.UseType));
            }
            return fullList;
        }

        #region Enumerations
        /// <summary>
        /// A list of the existing axis identifiers.
        /// </summary>
        public enum AxisIDs
        {
            /// <summary>
            /// These values must stay equal to MOT_AxisID for the casts in the AxisID property.
            /// </summary>
            [StringValue("Unknown")]
            Unknown = 1,
            [StringValue("Single axis")]
            SingleAxis = 2,
            [StringValue("Rotary axis")]
            Rotary = 3,
            [StringValue("X axis")]
            XAxis = 16,
            [StringValue("Y axis")]
            YAxis = 17,
            [StringValue("Z axis")]
            ZAxis = 18,
            [StringValue("Pitch")]
            Pitch = 19,
            [StringValue("Roll")]
            Roll = 20,
            [StringValue("Yaw")]
            Yaw = 21
        }

        /// <summary>
        /// A list of the supported stage IDs
        /// </summary>
        public enum StageIDs
        {
            /// <summary>
            /// Stage is of a type not matched by any of the other choices
            /// </summary>
            [StringValue("Unknown")]
            Unknown = 1,

            /// <summary>
            /// 17APT600R
            /// </summary>
            [StringValue("17APT600R")]
            Type_17APT600R = 2,

            /// <summary>
            /// 17APT600L
            /// </summary>
            [StringValue("17APT600L")]
            Type_17APT600L = 3,

            /// <summary>
            /// NANOMAX300
            /// </summary>
            [StringValue("NANOMAX300")]
            Type_NANOMAX300 = 16,

            /// <summary>
            /// NST150
            /// </summary>
            [StringValue("NST150")]
            Type_NST150 = 32,

            /// <summary>
            /// NST25
            /// </summary>
            [StringValue("NST25")]
            Type_NST25 = 33,

            /// <summary>
            /// NST50
            /// </summary>
            [StringValue("NST50")]
            Type_NST50 = 34,

            /// <summary>
            /// NST75
            /// </summary>
            [StringValue("NST75")]
            Type_NST75 = 35,

            /// <summary>
            /// NST100
            /// </summary>
            [StringValue("NST100")]
            Type_NST100 = 36,

            /// <summary>
            /// NANOMAX600
            /// </summary>
            [StringValue("NANOMAX600")]
            Type_NANOMAX600 = 48,

            /// <summary>
            /// DRV005
            /// </summary>
            [StringValue("DRV005")]
            Type_DRV005 = 64,

            /// <summary>
            /// DRV006
            /// </summary>
            [StringValue("DRV006")]
            Type_DRV006 = 65,

            /// <summary>
            /// DRV013
            /// </summary>
            [StringValue("DRV013")]
            Type_DRV013 = 66,

            /// <summary>
            /// DRV014
            /// </summary>
            [StringValue("DRV014")]
            Type_DRV014 = 67,

            /// <summary>
            /// DRV113
            /// </summary>
            [StringValue("DRV113")]
            Type_DRV113 = 68,

            /// <summary>
            /// DRV114
            /// </summary>
            [StringValue("DRV114")]
            Type_DRV114 = 69,

            /// <summary>
            /// NRS360
            /// </summary>
            [StringValue("NRS360")]
            Type_NRS360 = 80,

            /// <summary>
            /// ZST6
            /// </summary>
            [StringValue("ZST6")]
            Type_ZST6 = 96,

            /// <summary>
            /// ZST13
            /// </summary>
            [StringValue("ZST13")]
            Type_ZST13 = 97,

            /// <summary>
            /// ZST25
            /// </summary>
            [StringValue("ZST25")]
            Type_ZST25 = 98,

            /// <summary>
            /// 07EAS503
            /// </summary>
            [StringValue("07EAS503")]
            Type_07EAS503 = 112,

            /// <summary>
            /// 07EAS504
            /// </summary>
            [StringValue("07EAS504")]
            Type_07EAS504 = 113,
        }

        #endregion

    }
}
