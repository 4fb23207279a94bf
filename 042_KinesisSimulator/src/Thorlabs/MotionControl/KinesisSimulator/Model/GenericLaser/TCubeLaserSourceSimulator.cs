using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using DeviceConstants = Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants; 

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    public class TCubeLaserSourceSimulator : LaserSourceSimulator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TCubeLaserSourceSimulator"/> class.
        /// </summary>
        /// <param name="deviceID">The device type of the host device</param>
        /// <param name="deviceType"></param>
        /// <param name="deviceAddress"></param> 
        /// <param name="laserDevice"></param>
        public TCubeLaserSourceSimulator(long deviceID, int deviceType, byte deviceAddress, TCubeLaserSource laserDevice) :
            base(deviceID, deviceType, deviceAddress, laserDevice, new LaserSourceStatus(2.5))
            {
        }

        public override bool InitializeSimulation(long deviceID)
        {
            // The limits must be stored before base initialization, which publishes the first
            // status and starts the timer.
            Laser.UpdateData(DeviceConstants.SubParameters.Parameter9, new LS_LaserLimits() { maxPower = 25000, maxCurrent = 10000, wavelength = 635 }, true);
            return base.InitializeSimulation(deviceID);
        }
    }
}
