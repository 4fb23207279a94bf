using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Motor;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.DeviceManagerCLI;


namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    #region Settings Structures

    public class VoiceCoilScanSettings : DeviceManagerCLI.DeviceSettingsSectionBase
    {
        /// <summary>
        /// The wrapped type has the same simple name as this class, so it is referenced by its full
        /// namespace path.
        /// </summary>
        private PrivateInternal.Motor.VoiceCoilScanSettings _internal;

        internal VoiceCoilScanSettings(PrivateInternal.Motor.VoiceCoilScanSettings settings) : base(settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// Enable or disable voice coil scan mode.
        /// </summary>
        public bool Enabled
        {
            // Pass-through to the held scan settings. No range checks on frequency, amplitude or
            // centre are made here, so out-of-range values reach the held object unchanged.
            get { return _internal.Enabled; }
            set { _internal.Enabled = value; }
        }

        /// <summary>
        /// Gets or sets the scanning frequency.
        /// </summary>
        public decimal ScanFrequency
        {
            get { return _internal.ScanFrequency; }
            set { _internal.ScanFrequency = value; }
        }

        /// <summary>
        /// The center position around which the motor moves.
        /// </summary>
        public decimal ScanCenterPosition
        {
            get { return _internal.ScanCenterPosition; }
            set { _internal.ScanCenterPosition = value; }
        }

        /// <summary>
        /// Gets or sets the scan amplitude.
        /// </summary>
        public decimal ScanAmplitude
        {
            get { return _internal.ScanAmplitude; }
            set { _internal.ScanAmplitude = value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return _internal.PropertyList();
        }
    }
    #endregion
}
