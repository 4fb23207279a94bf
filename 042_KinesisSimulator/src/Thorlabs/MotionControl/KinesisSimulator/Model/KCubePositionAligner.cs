/*
 * Simulates a KPA101 K-Cube position aligner on top of the generic quad device. It extends the
 * sub-parameter store, answers trigger-parameter requests, and builds a single channel-1
 * simulator. Device setup succeeds only if that one simulator initializes.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.GenericDeviceBase;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;
using MGMSG = Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class KCubePositionAligner : GenericQuadDevice
    {
        #region Constructor
        public static int DeviceTypeID { get { return 0x45; } }
        public static string DeviceTypeName { get { return "KPA101 Position Aligner"; } }

        public KCubePositionAligner(LookupID simulationTypeID, long deviceID, string serialNumber, int hardwareRevision)
            : base(simulationTypeID, DeviceTypeName, deviceID, serialNumber, hardwareRevision)
        {
            // Appends sub-parameter groups F, 10 and 1D to the layout the base class created.
            ParameterStore2.AppendSubStore(new List<SubParameters> { SubParameters.ParameterF, SubParameters.Parameter10, SubParameters.Parameter1D });
        }
        #endregion //Constructor

        #region Methods

        public override int DeviceType
        {
            get { return DeviceTypeID; }
        }

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();

            // Only the trigger-parameter request is registered, with no getter or setter codes.
            AddGetterSetter(MGMSG.Getters.NONE, MGMSG.Setters.NONE, MGMSG.Requests.MOT_REQ_TRIGGERPARAMS);
        }

        protected override bool InitializeSimulators()
        {
            var simulator = new KCubePositionAlignerSimulator(DeviceID, DeviceType, (byte)LocalChannels.Channel1, this);
            // The header carries model "KPA101", the K-Cube controller type, and a version of the
            // hardware revision followed by 0 and 2.
            simulator.PopulateHeader((byte)LocalChannels.Channel1, (uint)DeviceID, "KPA101", (ushort)ControllerTypes.KCube, new DeviceVersion((byte)HardwareVersion, 0, 2), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 1);

            if (simulator.InitializeSimulation(DeviceID))
                AddSimulation((byte)LocalChannels.Channel1, simulator);

            // Returns false when initialization failed and no simulation was added, because the
            // count must be exactly one.
            return (SimulatorCount == 1);
        }

        #endregion //Methods
    }
}
