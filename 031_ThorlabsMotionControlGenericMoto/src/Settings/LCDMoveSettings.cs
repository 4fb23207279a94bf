/*
 * Wraps the motor library's LCDMoveSettings section, exposing the jog settings and three preset
 * positions as properties that read and write the held internal object. Enum properties translate
 * by casting between the public JogParametersBase enums and the internal MOT_ enums. PropertyList
 * is taken directly from the internal object.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.PrivateInternal.Motor;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using MotorSettings = Thorlabs.MotionControl.PrivateInternal.Motor.LCDMoveSettings;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    public class LCDMoveSettings : DeviceSettingsSectionBase
    {
        #region Members

        private MotorSettings _internal;

        #endregion Members

        #region Constructor

        /// <summary>
        /// Reads settings.UseType for the base constructor before storing the reference, so a null
        /// argument throws a NullReferenceException.
        /// </summary>
        internal LCDMoveSettings(MotorSettings settings)
            : base(settings.UseType)
        {
            _internal = settings;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Conversion is a plain numeric cast in both directions, so JogModes and MOT_ControlModes
        /// must give the same values the same meaning. An unmatched value passes through unchanged
        /// rather than failing.
        /// </summary>
        public JogParametersBase.JogModes ControlMode
        {
            get { return (JogParametersBase.JogModes)_internal.ControlMode; }
            set { _internal.ControlMode = (MotorSettings.MOT_ControlModes)value; }
        }

        /// <summary>
        /// Read-only display text, taken from the EnumAttribute string value of the current
        /// ControlMode.
        /// </summary>
        public string ControlModeStr
        {
            get { return EnumAttribute.GetStringValue(ControlMode); }
        }

        public decimal JogStepSize
        {
            get { return _internal.JogStepSize; }
            set { _internal.JogStepSize = value; }
        }

        public decimal JogAccn
        {
            get { return _internal.JogAccn; }
            set { _internal.JogAccn = value; }
        }

        public decimal JogMaxVel
        {
            get { return _internal.JogMaxVel; }
            set { _internal.JogMaxVel = value; }
        }

        /// <summary>
        /// Same cast-based mapping as ControlMode, here between StopModes and MOT_StopModes.
        /// </summary>
        public JogParametersBase.StopModes JogStopMode
        {
            get { return (JogParametersBase.StopModes)_internal.JogStopMode; }
            set { _internal.JogStopMode = (MotorSettings.MOT_StopModes)value; }
        }

        public string JogStopModeStr
        {
            get { return EnumAttribute.GetStringValue(JogStopMode); }
        }

        public decimal PresetPosition1
        {
            get { return _internal.PresetPosition1; }
            set { _internal.PresetPosition1 = value; }
        }

        public decimal PresetPosition2
        {
            get { return _internal.PresetPosition2; }
            set { _internal.PresetPosition2 = value; }
        }

        public decimal PresetPosition3
        {
            get { return _internal.PresetPosition3; }
            set { _internal.PresetPosition3 = value; }
        }

        #endregion Properties

        #region Methods

        public override Dictionary<string, object> PropertyList()
        {
            return _internal.PropertyList();
        }

        #endregion Methods
    }
}
