using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using DeviceConstants = Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    public class TCubeLaserDiodeSimulator : LaserDiodeSimulator
    {

        /// <summary>
        /// Passed to LaserStatus.MaxCurrent for this model.
        /// </summary>
        private const double MAX_LASER_CURRENT = 220.0; //mA

        /// <summary>
        /// Initializes a new instance of the <see cref="TCubeLaserDiodeSimulator"/> class.
        /// </summary>
        /// <param name="deviceID">The device type of the host device</param>
        /// <param name="deviceType"></param>
        /// <param name="deviceAddress"></param> 
        /// <param name="laserDevice"></param>
        public TCubeLaserDiodeSimulator(long deviceID, int deviceType, byte deviceAddress, TCubeLaserDiode laserDevice) :
            base(deviceID, deviceType, deviceAddress, laserDevice, MAX_LASER_CURRENT)
        {
        }
    }
}
