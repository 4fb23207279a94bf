using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    /// <summary>
    /// A KCubeLaserDiodeSimulator is a <see cref="LaserDiodeSimulator"/> specifically for a simulation of a K-Cube laser diode.
    /// </summary>
    /// <seealso cref="LaserDiodeSimulator" />
    public class KCubeLaserDiodeSimulator : LaserDiodeSimulator
    {
        /// <summary>
        /// The maximum laser current is passed to the base constructor for this K-Cube model.
        /// </summary>
        private const double MAX_LASER_CURRENT = 230.0;

        /// <summary>
        /// Initializes a new instance of the <see cref="KCubeLaserDiodeSimulator" /> class.
        /// </summary>
        /// <param name="deviceID">The device ID.</param>
        /// <param name="deviceType">Type of the device.</param>
        /// <param name="deviceAddress">The device address.</param>
        /// <param name="laserDevice">The generic laser diode.</param>
        public KCubeLaserDiodeSimulator(long deviceID, int deviceType, byte deviceAddress, KCubeLaserDiode laserDevice) : base(deviceID, deviceType, deviceAddress, laserDevice, MAX_LASER_CURRENT)
        {
        }

        /// <inheritdoc />
        public override bool InitializeSimulation(long deviceID)
        {
            // The same trigger and display defaults as the K-Cube laser source are used here.
            // There are no operating mode or limit entries.
            Laser.UpdateData( DeviceConstants.SubParameters.Parameter10, new KLA_TrigIOParams() { mode1 = KLA_TriggerMode.KLS_Disabled, polarity1 = KLA_TrigPolarity.KLS_TrigPol_High, reserved1 = 0, mode2 = KLA_TriggerMode.KLS_Disabled, polarity2 = KLA_TrigPolarity.KLS_TrigPol_High, reserved2 = 0 }, true);
            Laser.UpdateData( DeviceConstants.SubParameters.Parameter14, new KLA_MMIParams() { displayIntensity = 60 }, true);
            Laser.UpdateData( DeviceConstants.Getters.LA_GET_HWTYPE, DeviceAddress, (ushort) 2, true);
            // The base initialization runs after the K-Cube defaults are stored, and its result is
            // returned.
            return base.InitializeSimulation(deviceID);
        }
    }
}
