namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    using System;
    using DeviceManagerCLI;
    using Tools.WPF;

    /// <summary>
    /// Class for the base device view model, used for both, standard device(s) and rack device(s).
    /// </summary>
    public abstract class BaseDeviceViewModel : ObservableObject
    {
        /// <summary>
        /// The manufacturer web site device URL.
        /// </summary>
        protected const String THORLABS_URL = @"https://www.vendor.example/product.cfm?partnumber=";

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseDeviceViewModel"/> class.
        /// </summary>
        /// <param name="deviceInfo">The device information.</param>
        protected BaseDeviceViewModel(DeviceInfo deviceInfo)
        {
            // Device info may be null; every info-based property below then falls back to zero or
            // an empty value.
            Info = deviceInfo;
            // Links are off by default; subclasses turn them on in their own constructors.
            HasHyperlink = false;
            HyperlinkAddress = null;
            HasActuatorURL = false;
            ActuatorName = null;
            ActuatorURL = null;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has hyperlink.
        /// </summary>
        public Boolean HasHyperlink { get; protected set; }

        /// <summary>
        /// Gets or sets the hyperlink address.
        /// </summary>
        public String HyperlinkAddress { get; protected set; }
        
        /// <summary>
        /// Gets the device information.
        /// </summary>
        protected DeviceInfo Info { get; }

        /// <summary>
        /// Determines whether the device information are valid.
        /// </summary>
        /// <value>
        ///   <c>true</c> if invalid; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsDeviceInfoInvalid => Info == null;

        /// <summary>
        /// Gets module state.
        /// </summary>
        public ushort ModState => Info == null ? (ushort)0 : Info.ModState;

        /// <summary>
        /// Gets hardware version.
        /// </summary>
        public ushort HardwareVersion => Info == null ? (ushort)0 : Info.HardwareVersion;

        /// <summary>
        /// Gets firmware version.
        /// </summary>
        public MotionControl.DeviceManagerCLI.Version FirmwareVersion => Info == null ? new MotionControl.DeviceManagerCLI.Version(0) : Info.FirmwareVersion;

        /// <summary>
        /// Gets type of device.
        /// </summary>
        public ushort DeviceType { get; protected set; }

        /// <summary>
        /// Gets serial number.
        /// </summary>
        public uint SerialNumber => Info == null ? 0 : Info.SerialNumber;

        /// <summary>
        /// Gets serial number text.
        /// </summary>
        public String SerialNumberText => Info == null ? String.Empty : Info.SerialNumberText;

        /// <summary>
        /// Gets device's hardware description.
        /// </summary>
		public String Description => Info == null ? String.Empty : Info.Description;

        /// <summary>
        /// Gets name of device.
        /// </summary>
        public String Name => Info == null ? String.Empty : Info.Name;

        /// <summary>
        /// Updates the actuator with additional linked URL information.
        /// </summary>
        /// <param name="actuator">The actuator.</param>
        internal void UpdateActuatorURL(String actuator)
        {
            // A null or empty actuator name clears the link and gives an empty URL.
            HasActuatorURL = !String.IsNullOrEmpty(actuator);
            ActuatorName = actuator;

            // assume only set this if we have been given an <actuator> string! now this has to store actuator name
            // as linking to a website doesn't make sense for KDC101 and rack, or for modularised and gen 2!
            if (HasActuatorURL && (actuator != null))
            {
                // product designator can contain a space as part of an older designator scheme: for example, "MTS25-Z8 (SM1)"
                //  so strip part of string out - this is in case they come up with another naming convention in the future
                int iResult = actuator.IndexOf(' ');
                // Only text before the first space is kept, so "MTS25-Z8 (SM1)" links as
                // "MTS25-Z8".
                if (iResult >= 0)
                {
                    actuator = actuator.Substring(0, iResult);
                }

                // build a URL string for the designator
                ActuatorURL = THORLABS_URL + actuator;
            }
            else
            {
                // An empty string rather than null keeps bindings on the URL simple when there is
                // no actuator.
                ActuatorURL = "";
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has actuator information.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has actuator; otherwise, <c>false</c>.
        /// </value>
        public Boolean HasActuatorURL { get; private set; }

        /// <summary>
        /// Gets the actuator URL.
        /// </summary>
        public String ActuatorURL { get; private set; }

        /// <summary>
        /// Gets the actuator name.
        /// </summary>
        /// <remarks>Probably (and currently) this is the exact the same like 'herein' PID.</remarks> 
        public String ActuatorName { get; private set; }
    }
}
