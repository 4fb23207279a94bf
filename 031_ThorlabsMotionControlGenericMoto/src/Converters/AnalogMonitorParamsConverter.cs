/*
 * Converts analog monitor settings between device units and real-world units through one shared
 * DeviceUnitConverter. Offset and Scale are both converted as Length values with the rounding flag
 * set, while MonitorNo, MonitorVariable and MotorChannelNo are copied unchanged in both
 * directions.
 */
using Thorlabs.MotionControl.DeviceManagerCLI.ControlParameters;

namespace Thorlabs.MotionControl.GenericMotorCLI.Converters
{
    public class AnalogMonitorParamsConverter
    {
        /// <summary>
        /// Held for the converter's lifetime and used by both conversion methods; the constructor
        /// does not check it for null.
        /// </summary>
        private DeviceUnitConverter _duc;

        public AnalogMonitorParamsConverter(DeviceUnitConverter deviceUnitConverter)
        {
            this._duc = deviceUnitConverter;
        }

        public AnalogMonitorConfigParameters ToPhysicalUnits(AnalogMonitorConfigParameters_DeviceUnit parms)
        {
            AnalogMonitorConfigParameters val = new AnalogMonitorConfigParameters();

            // The device Offset is cast to int before conversion because the length conversion
            // takes an integer count.
            int dev_offset = (int)parms.Offset;
            val.Offset = this._duc.DeviceUnitToRoundedReal(dev_offset, DeviceUnitConverter.UnitType.Length, true);
            int dev_scale = (int)parms.Scale;
            val.Scale = this._duc.DeviceUnitToRoundedReal(dev_scale, DeviceUnitConverter.UnitType.Length, true);

            val.MonitorNo = parms.MonitorNo;
            val.MonitorVariable = parms.MonitorVariable;
            val.MotorChannelNo = parms.MotorChannelNo;

            return val;
        }

        public AnalogMonitorConfigParameters_DeviceUnit ToDeviceUnits(AnalogMonitorConfigParameters parms)
        {
            AnalogMonitorConfigParameters_DeviceUnit val = new AnalogMonitorConfigParameters_DeviceUnit();

            decimal real_offset = parms.Offset;
            // The rounded device count is cast to uint to fit the device-unit Offset, as Scale is
            // below.
            val.Offset = (uint)this._duc.RealToDeviceUnit(real_offset, DeviceUnitConverter.UnitType.Length, true);
            decimal real_scale = parms.Scale;
            val.Scale = (uint)this._duc.RealToDeviceUnit(real_scale, DeviceUnitConverter.UnitType.Length, true);

            val.MonitorNo = parms.MonitorNo;
            val.MonitorVariable = parms.MonitorVariable;
            val.MotorChannelNo = parms.MotorChannelNo;

            return val;
        }
    }
}
