/*
 * Wraps an internal scan move settings item as a public settings section, passing every read and
 * write straight to that item with nothing cached here. Numeric values pass through unchanged, and
 * the two enum properties convert between the public and internal enum types by numeric value.
 * SetScanParamsFunctionParameters seeds its values from an instance of this class.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using DeviceSettingsSectionBase = Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.PrivateInternal;
using Thorlabs.MotionControl.PrivateInternal.Internal;


namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// Settings for Scan Move.
    /// </summary>
    public class ScanMoveSettings : DeviceSettingsSectionBase
    {
        #region Fields

        /// <summary>
        /// The wrapped item; it is set once in the constructor and holds all the state.
        /// </summary>
        private PrivateInternal.Motor.ScanMoveParamsSettingsItem _internal;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The base section receives the item's UseType; a null item throws NullReferenceException
        /// when UseType is read.
        /// </summary>
        public ScanMoveSettings(PrivateInternal.Motor.ScanMoveParamsSettingsItem settings) :
            base(settings.UseType)
        {
            _internal = settings;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The required waveform start position.
        /// </summary>
        public decimal StartPosition
        {
            get { return _internal.StartPosition; }
            set { _internal.StartPosition = value; }
        }

        /// <summary>
        /// The required waveform amplitude.
        /// </summary>
        public decimal Amplitude
        {
            get { return _internal.Amplitude; }
            set { _internal.Amplitude = value; }
        }

        /// <summary>
        /// The required waveform frequency.
        /// </summary>
        public decimal Frequency
        {
            get { return _internal.Frequency; }
            set { _internal.Frequency = value; }
        }

        /// <summary>
        /// The required waveform angularAcceleration.
        /// </summary>
        public decimal AngularAcceleration
        {
            get { return _internal.AngularAcceleration; }
            set { _internal.AngularAcceleration = value; }
        }

        /// <summary>
        /// The required number of cycles
        /// </summary>
        public uint NumberOfCycles
        {
            // Unsigned here; SetScanParamsFunctionParameters narrows it to int when copying.
            get { return _internal.NumberOfCycles; }
            set { _internal.NumberOfCycles = value; }
        }

        /// <summary>
        /// The waveform type; sine or triangular
        /// </summary>
        public ScanMovePattern ScanPattern
        {
            // Cast by numeric value, so each public pattern maps to the internal member with the
            // same number.
            get { return (ScanMovePattern)_internal.ScanPattern; }
            set { _internal.ScanPattern = (PrivateInternal.Motor.ScanMoveParamsSettingsItem.MOT_ScanMovePattern)value; }
        }

        /// <summary>
        /// How to trigger the movement.
        /// </summary>
        public ScanMoveTrigger TriggerMode
        {
            // Converted by numeric value like ScanPattern; the scan actor does not read this and
            // always sends a Software trigger.
            get { return (ScanMoveTrigger)_internal.TriggerMode; }
            set { _internal.TriggerMode = (PrivateInternal.Motor.ScanMoveParamsSettingsItem.MOT_ScanMoveTrigger)value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Delegates to the internal item, so the keys and values are whatever that item reports.
        /// </summary>
        public override Dictionary<string, object> PropertyList()
        {
            return _internal.PropertyList();
        }

        #endregion Methods
    }
}
