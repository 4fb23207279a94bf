using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.GenericDeviceBase;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    /// <summary>
    /// TCubeQuad TPA101
    /// </summary>
    public class TCubeQuad : GenericQuadDevice
    {
        #region ConstructorsInitializers

        /// <summary>
        /// Initializes a new instance of the <see cref="TCubeQuad"/> class.
        /// </summary>
        /// <param name="simulationTypeID"></param>
        /// <param name="deviceID">The device identifier.</param>
        /// <param name="serialNumber">The serial number.</param>
        public TCubeQuad(LookupID simulationTypeID, long deviceID, string serialNumber)
            : base(simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1)
        {
        }

        #endregion

        #region PublicProperties
        /// <summary>
        /// The sim model type id
        /// </summary>
        public static int DeviceTypeID
        {
            get
            {
                return 89;
            }
        }

        /// <summary>
        /// The sim model type name
        /// </summary>
        public static string DeviceTypeName
        {
            get
            {
                return "TPA101 Position Aligner";
            }
        }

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
            TCubeQuadSimulator simulator = new TCubeQuadSimulator(DeviceID, DeviceType, 0x50, this);

            simulator.PopulateHeader(0x50, (uint)DeviceID, "TPA101", 0x0015, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 1);

            if (simulator.InitializeSimulation(DeviceID))
            {
                AddSimulation(0x50, simulator);
            }
            return SimulatorCount == 1;
        }
        #endregion
    }
}
