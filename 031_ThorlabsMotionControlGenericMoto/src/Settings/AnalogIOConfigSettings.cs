using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using DeviceSettingsSectionBase = Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionBase;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.PrivateInternal;
using Thorlabs.MotionControl.PrivateInternal.Internal;


namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// Settings class for analog IO configuration.
    /// </summary>
    public class AnalogIOConfigSettings : DeviceSettingsSectionBase
    {
        #region Fields

        /// <summary>
        /// The properties write straight through to this wrapped object; no copy is held here.
        /// </summary>
        private PrivateInternal.Motor.AnalogIOConfigSettings _internal;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Takes the use type from the wrapped object, so a null argument throws here.
        /// </summary>
        public AnalogIOConfigSettings(PrivateInternal.Motor.AnalogIOConfigSettings settings) :
            base(settings.UseType)
        {
            _internal = settings;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Mode which configures how the scaling of position to voltage signals are performed. This the same as the input mode on the Stepper Driver screen.
        /// </summary>
        public AnalogInputMode InputMode
        {
            get { return (AnalogInputMode)_internal.InputMode; }
            // The cast relies on the public and internal input mode enums sharing underlying
            // values.
            set { _internal.InputMode = (PrivateInternal.Motor.AnalogIOConfigSettings.MOT_AnalogInputMode)value; }
        }

        /// <summary>
        /// Sets the external input minimum position voltage.
        /// </summary>
        public decimal ExternalInputMinPositionVoltage
        {
            get { return _internal.ExternalInputMinPositionVoltage; }
            set { _internal.ExternalInputMinPositionVoltage = value; }
        }

        /// <summary>
        /// Sets the external input maximum position voltage.
        /// </summary>
        public decimal ExternalInputMaxPositionVoltage
        {
            get { return _internal.ExternalInputMaxPositionVoltage; }
            set { _internal.ExternalInputMaxPositionVoltage = value; }
        }

        /// <summary>
        /// Sets the external input minimum position, the position that corresponds to the external input min position voltage.
        /// </summary>
        public decimal ExternalInputMinPosition
        {
            // Together with the min and max voltages this defines a linear map from voltage to
            // position. For example, 0 V to 10 V over 0 to 25 gives 2.5 position units per volt.
            get { return _internal.ExternalInputMinPosition; }
            set { _internal.ExternalInputMinPosition = value; }
        }

        /// <summary>
        /// Sets the external input maximum position, the position that corresponds to the external input max position voltage.
        /// </summary>
        public decimal ExternalInputMaxPosition
        {
            get { return _internal.ExternalInputMaxPosition; }
            set { _internal.ExternalInputMaxPosition = value; }
        }

        /// <summary>
        /// The device is fitted with a Low pass filter which is used on the external input signal to reduce the effects of electrical noise (in the environment etc).
        /// <para>
        /// The filter has a corner frequency of 3KHz. The frequency should be set on this parameter which is used to calculate the RC time constant for this analog filter. By default this is 10Hz.
        /// </para> 
        /// </summary>
        public int ExternalInputFilterFrequency
        {
            get { return _internal.ExternalInputFilterFrequency; }
            set { _internal.ExternalInputFilterFrequency = value; }
        }

        /// <summary>
        /// Mode which configures how the scaling of position to voltage signals are performed. This the same as the output mode on the Stepper Driver screen.
        /// </summary>
        public MonitorOutputMode OutputMode
        {
            get { return (MonitorOutputMode)_internal.OutputMode; }
            // The cast relies on the public and internal output mode enums sharing underlying
            // values.
            set { _internal.OutputMode = (PrivateInternal.Motor.AnalogIOConfigSettings.MOT_MonitorOutputMode)value; }
        }

        /// <summary>
        /// Sets the software value for MonitorOutput when OutputMode is set to Software.
        /// Note this is a voltage defined in the unit configuration file.
        /// </summary>
        public decimal MonitorOutputSoftwareValue
        {
            get { return _internal.MonitorOutputSoftwareValue; }
            set { _internal.MonitorOutputSoftwareValue = value; }
        }

        /// <summary>
        /// Sets the monitor output minimum position voltage.
        /// </summary>
        public decimal MonitorOutputMinPositionVoltage
        {
            get { return _internal.MonitorOutputMinPositionVoltage; }
            set { _internal.MonitorOutputMinPositionVoltage = value; }
        }

        /// <summary>
        /// Sets the monitor output maximum voltage.
        /// </summary>
        public decimal MonitorOutputMaxPositionVoltage
        {
            get { return _internal.MonitorOutputMaxPositionVoltage; }
            set { _internal.MonitorOutputMaxPositionVoltage = value; }
        }

        /// <summary>
        /// Sets the monitor output minimum position, the position that corresponds to the MonitorOutputMinPositionVoltage.
        /// </summary>
        public decimal MonitorOutputMinPosition
        {
            // The min and max positions pair with the min and max voltages to give a linear map
            // from position to output voltage.
            get { return _internal.MonitorOutputMinPosition; }
            set { _internal.MonitorOutputMinPosition = value; }
        }

        /// <summary>
        /// Sets the monitor output maximum position, the position that corresponds to the MonitorOutputMaxPositionVoltage.
        /// </summary>
        public decimal MonitorOutputMaxPosition
        {
            get { return _internal.MonitorOutputMaxPosition; }
            set { _internal.MonitorOutputMaxPosition = value; }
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
