/*
 * Models a single-channel strain gauge reader cube. It adds status acknowledgement, MMI and
 * trigger IO handlers to the inherited command table. It registers one KCubeStrainGaugeSimulator
 * under key 80 with the "KSG101" model code and a version built from HardwareVersion.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class KCubeStrainGauge : GenericStrainGaugeDevice
    {
        public static int DeviceTypeID => 59;
        public static string DeviceTypeName => "KSG101 Strain Gauge Reader";

        public KCubeStrainGauge(GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber)
            : base(ModelTypes.TCUBE, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, 1) { }

        public override int DeviceType => DeviceTypeID;

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            // Acknowledgements go to the simulation found for the message destination, viewed as a
            // StrainGaugeSimulator.
            AddAction(Commands.PZ_ACK_PZSTATUSUPDATE, (cmd, destination, bytes) => GetSimulation<StrainGaugeSimulator>(destination).AckStatus(cmd));
            AddGetterSetterWithChannel(Getters.KSG_GET_KCUBEMMIPARAMS, Setters.KSG_SET_KCUBEMMIPARAMS, Requests.KSG_REQ_KCUBEMMIPARAMS);
            AddGetterSetterWithChannel(Getters.KSG_GET_KCUBETRIGIOCONFIG, Setters.KSG_SET_KCUBETRIGIOCONFIG, Requests.KSG_REQ_KCUBETRIGIOCONFIG);
            AddGetterSetterWithChannel(0, 0, Requests.HW_REQ_KCUBEMMILOCK);
        }

        protected override bool InitializeSimulators()
        {
            var sim = new KCubeStrainGaugeSimulator(DeviceID, DeviceType, 80, this);
            // HardwareVersion is cast to byte for the version, so in the default unchecked context
            // values above 255 wrap; for example, 257 becomes 1.
            sim.PopulateHeader(80, (uint) DeviceID, "KSG101", 18,
                new DeviceVersion((byte) HardwareVersion, 0, 1), DeviceTypeName, (ushort) HardwareVersion, 0, 0, 1);
            if (sim.InitializeSimulation(DeviceID))
                AddSimulation(80, sim);

            // Returns true only if InitializeSimulation succeeded and the simulation was added.
            return SimulatorCount == 1;
        }
    }
}
