using System;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.Tools.Common;
using System.Collections.Generic;

using _Internal = Thorlabs.MotionControl.PrivateInternal.Motor.CalibrationSettings;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// A class representing calibration setting.
    /// </summary>
    public class CalibrationSettings : Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase
    {
        /// <summary>
        /// Wraps the calibration enable flag and file path; the constructor is internal, so only
        /// this assembly creates instances.
        /// </summary>
        private Thorlabs.MotionControl.PrivateInternal.Motor.CalibrationSettings _internal;

        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationSettings"/> class.
        /// </summary>
        /// <param name="settings">The internal settings.</param>
        internal CalibrationSettings(_Internal settings) : base(settings.UseType)
        {
            _internal = settings;
        }
        /// <summary>
        /// Gets or sets a value indicating whether calibration is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool Enabled
        {
            // U1 marshals the bool as a single byte; the getter and setter carry matching
            // attributes.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _internal.Enabled; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _internal.Enabled = value; }
        }

        /// <summary>
        /// Gets or sets the calibration path.
        /// </summary>
        public string Path
        {
            // The path is passed through as given; no check is made that it is null, exists or can
            // be read.
            get { return _internal.Path; }
            set { _internal.Path = value; }
        }

        /// <summary>
        /// Gets the basic properties for this setting.
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, Object> PropertyList()
        {
            return _internal.PropertyList();
        }
    }
}
