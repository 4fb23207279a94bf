namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// The KCubeTriggerConfigParams object is used when reading or setting the parameter settings associated with the trigger 
    /// configuration of a dedicated KCube stepper motor controller.
    /// </summary>
    public class KCubeTriggerConfigParams
    {
        #region Fields

        private Settings.KCubeTriggerConfigSettings.TriggerPolarity _trigger1Polarity;
        private Settings.KCubeTriggerConfigSettings.TriggerPortMode _trigger1Mode;
        private Settings.KCubeTriggerConfigSettings.TriggerPolarity _trigger2Polarity;
        private Settings.KCubeTriggerConfigSettings.TriggerPortMode _trigger2Mode;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Copy constructor; the four enum fields are copied by value, so later changes to either
        /// object do not reach the other.
        /// </summary>
        public KCubeTriggerConfigParams(KCubeTriggerConfigParams triggerConfigParams)
        {
            _trigger1Mode = triggerConfigParams._trigger1Mode;
            _trigger2Mode = triggerConfigParams._trigger2Mode;

            _trigger1Polarity = triggerConfigParams._trigger1Polarity;
            _trigger2Polarity = triggerConfigParams._trigger2Polarity;
        }

        /// <summary>
        /// Leaves each mode and polarity at the default value of its enum, which is the member
        /// equal to zero.
        /// </summary>
        public KCubeTriggerConfigParams() { }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// I/O trigger port 1 configuration
        /// </summary>
        public Settings.KCubeTriggerConfigSettings.TriggerPortMode Trigger1Mode
        {
            get { return _trigger1Mode; }
            set { _trigger1Mode = value; }
        }
        /// <summary>
        /// I/O trigger port 2 configuration
        /// </summary>
        public Settings.KCubeTriggerConfigSettings.TriggerPortMode Trigger2Mode
        {
            get { return _trigger2Mode; }
            set { _trigger2Mode = value; }
        }
        /// <summary>
        /// The polarity of I/O trigger port 1 configuration.
        /// </summary>
        public Settings.KCubeTriggerConfigSettings.TriggerPolarity Trigger1Polarity
        {
            get { return _trigger1Polarity; }
            set { _trigger1Polarity = value; }
        }
        /// <summary>
        /// The polarity of I/O trigger port 2 configuration.
        /// </summary>
        public Settings.KCubeTriggerConfigSettings.TriggerPolarity Trigger2Polarity
        {
            get { return _trigger2Polarity; }
            set { _trigger2Polarity = value; }
        }

        #endregion Properties
    }
}
