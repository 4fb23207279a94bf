/*
 * Models a laser source whose construction and command handling come from GenericLaserSource. This
 * class supplies the type id and name and builds one TCubeLaserSourceSimulator at address 0x50,
 * whose header reports DeviceTypeName.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.GenericDeviceBase;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    /// <summary>
    /// TLS001 laser source
    /// </summary>
    public class TCubeLaserSource : GenericLaserSource
    {
        #region ConstructorsInitializers

        /// <summary>
        /// Initializes a new instance of the <see cref="TCubeLaserSource"/> class.
        /// </summary>
        /// <param name="simulationTypeID"></param>
        /// <param name="deviceID">The device identifier.</param>
        /// <param name="serialNumber">The serial number.</param>
        public TCubeLaserSource(LookupID simulationTypeID, long deviceID, string serialNumber)
            : base(simulationTypeID, DeviceTypeName, deviceID, serialNumber)
        {
        }

        #endregion

        #region PublicProperties

        public static int DeviceTypeID
        {
            get
            {
                return 86;
            }
        }

        /// <summary>
        /// Used both in the base constructor call and in PopulateHeader, so changing it changes
        /// both.
        /// </summary>
        public static string DeviceTypeName
        {
            get
            {
                return "TLS001 Laser Source";
            }
        }

        /// <summary>
        /// Returns the static DeviceTypeID, so the instance and static ids always agree.
        /// </summary>
        public override int DeviceType
        {
            get
            {
                return DeviceTypeID;
            }
        }

        #endregion

        #region Simulator Initializers
        /// <summary>
        /// Initializes the simulators.
        /// </summary>
        /// <returns></returns>
        protected override bool InitializeSimulators()
        {
            // The simulator is created for address 0x50, the same key it is registered under
            // below.
            TCubeLaserSourceSimulator simulator = new TCubeLaserSourceSimulator(DeviceID, DeviceType, 0x50, this);

            simulator.PopulateHeader(0x50, (uint)DeviceID, "TLS001", 0x0015, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 1);

            // The simulator is added only if InitializeSimulation succeeds.
            if (simulator.InitializeSimulation(DeviceID))
            {
                AddSimulation(0x50, simulator);
            }
            // True only when exactly one simulation is registered, so a failed initialization
            // makes the device report failure.
            return SimulatorCount == 1;
        }
        #endregion
    }
}
