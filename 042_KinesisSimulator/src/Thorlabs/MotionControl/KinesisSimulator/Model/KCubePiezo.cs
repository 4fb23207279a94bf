/*
 * Models a single-channel piezo drive cube. It adds display, IO, slew rate, MMI and trigger IO
 * settings handlers, plus a status acknowledgement, to the inherited command table. It then
 * creates one KCubePiezoSimulator registered under key 80 with a fixed model code and version.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class KCubePiezo : GenericPiezoDevice
    {
        public static int DeviceTypeID => 29;
        public static string DeviceTypeName => "KPZ101 Piezo Drive";

        public KCubePiezo(GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber)
            : base(ModelTypes.TCUBE, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, 1, 2) { }

        public override int DeviceType => DeviceTypeID;

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            // Acknowledgements go to the simulation found for the message destination, viewed as a
            // CoreDeviceSimulator, rather than always to key 80.
            AddAction(Commands.PZ_ACK_PZSTATUSUPDATE, (cmd, destination, bytes) => GetSimulation<CoreDeviceSimulator>(destination).AckStatus(cmd));
            // Display settings use AddGetterSetter, the only registration here without a channel.
            AddGetterSetter(Getters.PZ_GET_TPZ_DISPSETTINGS, Setters.PZ_SET_TPZ_DISPSETTINGS, Requests.PZ_REQ_TPZ_DISPSETTINGS);
            AddGetterSetterWithChannel(Getters.PZ_GET_TPZ_IOSETTINGS, Setters.PZ_SET_TPZ_IOSETTINGS, Requests.PZ_REQ_TPZ_IOSETTINGS);
            AddGetterSetterWithChannel(Getters.PZ_GET_TPZ_SLEWRATES, Setters.PZ_SET_TPZ_SLEWRATES, Requests.PZ_REQ_TPZ_SLEWRATES);
            AddGetterSetterWithChannel(Getters.KPZ_GET_KCUBEMMIPARAMS, Setters.KPZ_SET_KCUBEMMIPARAMS, Requests.KPZ_REQ_KCUBEMMIPARAMS);
            AddGetterSetterWithChannel(Getters.KPZ_GET_KCUBETRIGIOCONFIG, Setters.KPZ_SET_KCUBETRIGIOCONFIG, Requests.KPZ_REQ_KCUBETRIGIOCONFIG);
            // Only a request is supplied for the MMI lock, with 0 in both the getter and setter
            // slots.
            AddGetterSetterWithChannel(0, 0, Requests.HW_REQ_KCUBEMMILOCK);
        }

        protected override bool InitializeSimulators()
        {
            var sim = new KCubePiezoSimulator(DeviceID, DeviceType, 80, this);
            sim.PopulateHeader(80, (uint)DeviceID, "KPZ101", 18,
                new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 1);
            if (sim.InitializeSimulation(DeviceID, 750, 75))
                AddSimulation(80, sim);

            // The result is true only when the single simulation was added, which requires
            // InitializeSimulation to succeed.
            return SimulatorCount == 1;
        }
    }
}
