using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    /// <summary>
    /// A KCubeLaserSourceSimulator is a <see cref="LaserSourceSimulator"/> specifically for a simulation of a K-Cube laser source.
    /// </summary>
    /// <seealso cref="LaserSourceSimulator" />
    public class KCubeLaserSourceSimulator : LaserSourceSimulator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KCubeLaserSourceSimulator" /> class.
        /// </summary>
        /// <param name="deviceID">The device ID.</param>
        /// <param name="deviceType">Type of the device.</param>
        /// <param name="deviceAddress">The device address.</param>
        /// <param name="laserDevice">The laser source device.</param>
        public KCubeLaserSourceSimulator(long deviceID, int deviceType, byte deviceAddress, KCubeLaserSource laserDevice) : base(deviceID, deviceType, deviceAddress, laserDevice, new LaserSourceStatus(10))
        {

        }

        /// <inheritdoc />
        public override bool InitializeSimulation(long deviceID)
        {
            // The K-Cube defaults are stored before the base initialization runs. The final
            // argument stores each value as new data, even if no entry exists yet.
            Laser.UpdateData(DeviceConstants.SubParameters.Parameter10, new KLA_TrigIOParams() { mode1 = KLA_TriggerMode.KLS_Disabled, polarity1 = KLA_TrigPolarity.KLS_TrigPol_High, reserved1 = 0, mode2 = KLA_TriggerMode.KLS_Disabled, polarity2 = KLA_TrigPolarity.KLS_TrigPol_High, reserved2 = 0 }, true);
            Laser.UpdateData(DeviceConstants.SubParameters.Parameter12, new KLS_OPModeParams() { mode = KLS_OpMode.KLS_ConstantPower }, true);
            Laser.UpdateData(DeviceConstants.SubParameters.Parameter14, new KLA_MMIParams() { displayIntensity = 60 }, true);
            // These are the default limits, wavelength and hardware type that the simulation
            // starts with.
            Laser.UpdateData(DeviceConstants.SubParameters.Parameter9, new LS_LaserLimits() { maxPower = 7000, maxCurrent = 10000, wavelength = 635 }, true);
            Laser.UpdateData(DeviceConstants.Getters.LA_GET_HWTYPE, DeviceAddress, (ushort)2, true);
            return base.InitializeSimulation(deviceID);
        }
    }
}
