using Thorlabs.MotionControl.DeviceManagerCLI.ControlParameters;

namespace Thorlabs.MotionControl.GenericMotorCLI.Converters
{
    public class AnalogMonitorParamsConverter
    {
        private DeviceUnitConverter _duc;

        public AnalogMonitorParamsConverter(DeviceUnitConverter deviceUnitConverter)
        {
            this._duc = deviceUnitConverter;
        }

        /// <summary>
        /// Offset and Scale are converted with Length scaling; the monitor, variable and channel
        /// numbers are copied unchanged.
        /// </summary>
        public AnalogMonitorConfigParameters ToPhysicalUnits(AnalogMonitorConfigParameters_DeviceUnit parms)
        {
            AnalogMonitorConfigParameters val = new AnalogMonitorConfigParameters();

            DeviceUnitConverter duc1 = this._duc;
            // The uint device value is cast to int before conversion; values above int's maximum
            // become negative.
            int dev_offset = (int)parms.Offset;
            val.Offset = duc1.DeviceUnitToRoundedReal(dev_offset, DeviceUnitConverter.UnitType.Length, true);
            DeviceUnitConverter duc2 = this._duc;
            int dev_scale = (int)parms.Scale;
            val.Scale = duc2.DeviceUnitToRoundedReal(dev_scale, DeviceUnitConverter.UnitType.Length, true);

            val.MonitorNo = parms.MonitorNo;
            val.MonitorVariable = parms.MonitorVariable;
            val.MotorChannelNo = parms.MotorChannelNo;

            return val;
        }

        public AnalogMonitorConfigParameters_DeviceUnit ToDeviceUnits(AnalogMonitorConfigParameters parms)
        {
            AnalogMonitorConfigParameters_DeviceUnit val = new AnalogMonitorConfigParameters_DeviceUnit();

            decimal real_offset = parms.Offset;
            DeviceUnitConverter duc1 = this._duc;
            // The converted result is cast to uint, so a negative real offset or scale does not
            // give a matching device value.
            val.Offset = (uint)duc1.RealToDeviceUnit(real_offset, DeviceUnitConverter.UnitType.Length, true);
            decimal real_scale = parms.Scale;
            DeviceUnitConverter duc2 = this._duc;
            val.Scale = (uint)duc2.RealToDeviceUnit(real_scale, DeviceUnitConverter.UnitType.Length, true);

            val.MonitorNo = parms.MonitorNo;
            val.MonitorVariable = parms.MonitorVariable;
            val.MotorChannelNo = parms.MotorChannelNo;

            return val;
        }
    }
}
