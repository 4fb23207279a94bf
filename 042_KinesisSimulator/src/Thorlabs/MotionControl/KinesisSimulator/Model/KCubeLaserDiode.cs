/*
 * Simulates a KLD101 K-Cube laser diode on top of the generic laser diode model. It adds two
 * sub-parameters and handlers for trigger parameters. A single channel-1 simulator is created,
 * given a header, and registered only if its initialization succeeds.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.GenericDeviceBase;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser;
using MGMSG = Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class KCubeLaserDiode : GenericLaserDiode
    {
        #region Constructor
        public static int DeviceTypeID { get { return 0x62; } }
        public static string DeviceTypeName { get { return "KLD101 Laser Diode"; } }

        public KCubeLaserDiode(LookupID simulationTypeID, long deviceID, string serialNumber)
            : base(simulationTypeID, DeviceTypeName, deviceID, serialNumber)
        {
            // Extends the sub-parameter layout built by the base class with groups 10 and 14,
            // rather than replacing it.
            ParameterStore2.AppendSubStore(new List<SubParameters> { SubParameters.Parameter10, SubParameters.Parameter14 });
        }
        #endregion //Constructor

        #region Methods

        public override int DeviceType
        {
            get { return DeviceTypeID; }
        }

        protected override void InitializeCommandHandlers()
        {
            // Handlers from the base class are registered first, and the trigger-parameter
            // get/set/request trio is added on top.
            base.InitializeCommandHandlers();

            // trigger params
            AddGetterSetter(MGMSG.Getters.MOT_GET_TRIGGERPARAMS, MGMSG.Setters.MOT_SET_TRIGGERPARAMS, MGMSG.Requests.MOT_REQ_TRIGGERPARAMS);
        }

        protected override bool InitializeSimulators()
        {
            var simulator = new KCubeLaserDiodeSimulator(DeviceID, DeviceType, (byte)LocalChannels.Channel1, this);
            // The header reports model "KLD101", the K-Cube controller type, and a version of the
            // hardware revision followed by 0 and 1.
            simulator.PopulateHeader((byte)LocalChannels.Channel1, (uint)DeviceID, "KLD101", (ushort)ControllerTypes.KCube, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 1);

            if (simulator.InitializeSimulation(DeviceID))
            {
                AddSimulation((byte)LocalChannels.Channel1, simulator);
            }

            // Succeeds only when exactly one simulation is registered, so a failed
            // InitializeSimulation makes device setup report false.
            return (SimulatorCount == 1);
        }

        #endregion //Methods
    }
}
