/*
 * Exposes a KCube trigger port configuration as a device settings section by wrapping an internal
 * KinesisTriggerConfigSettings. The base takes the wrapped object's UseType, and PropertyList
 * returns its list. The internal constructor keeps creation inside this assembly.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Motor;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// K-Cube trigger port configuration; the enums keep the values of the internal settings.
    /// </summary>
    public class KCubeTriggerConfigSettings : DeviceManagerCLI.DeviceSettingsSectionBase
    {
        private KinesisTriggerConfigSettings _internal;

        internal KCubeTriggerConfigSettings(KinesisTriggerConfigSettings settings)
            : base(settings.UseType)
        {
            _internal = settings;
        }

        public override Dictionary<string, object> PropertyList()
        {
            return _internal.PropertyList();
        }

        /// <summary>
        /// These are short-backed codes: 0 disables the port, 0x01 to 0x05 are input modes and 0x0A
        /// to 0x12 are output modes. No member takes 0x06 to 0x09.
        /// </summary>
        public enum TriggerPortMode : short
        {
            TrigDisabled = 0x00,
            TrigIn_GPI = 0x01,
            TrigIn_RelativeMove = 0x02,
            TrigIn_AbsoluteMove = 0x03,
            TrigIn_Home = 0x04,
            TrigIn_Stop = 0x05,
            TrigOut_GPO = 0x0a,
            TrigOut_InMotion = 0x0b,
            TrigOut_AtMaxVelocity = 0x0c,
            TrigOut_AtPositionStepFwd = 0x0d,
            TrigOut_AtPositionStepRev = 0x0e,
            TrigOut_AtPositionStepBoth = 0x0f,
            TrigOut_AtFwdLimit = 0x10,
            TrigOut_AtBwdLimit = 0x11,
            TrigOut_AtLimit = 0x12
        }

        public enum TriggerPolarity : short
        {
            TrigPolarityHigh = 0x01,
            TrigPolarityLow = 0x02
        }
    }
}
