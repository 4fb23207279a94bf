/*
 * Simulates a NanoTrak cube on top of GenericNanoTrakDevice, which is constructed with the TCUBE
 * model type. The constructor creates a parameter store for the channel-base destination.
 * InitializeCommandHandlers adds XY-scan start and stop actions, plus getter/setter/request
 * triples for the piezo Y reports, the Y input and output voltage scales, trigger selection and
 * pin direction. InitializeSimulators registers one KCubeNanoTrakSimulator at that same
 * channel-base destination. The scan actions fetch that simulator by destination when a command
 * arrives, so they rely on it being registered.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericNanoTrak;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class KCubeNanoTrak : GenericNanoTrakDevice
    {
        #region Properties

        public static int DeviceTypeID { get { return 0x39; } }

        public static string DeviceTypeName { get { return "KNA101 NanoTrak"; } }

        public override int DeviceType { get { return DeviceTypeID; } }

        #endregion

        #region Constructor

        public KCubeNanoTrak(GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber)
            : base(DeviceConstants.ModelTypes.TCUBE, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, 1, 1)
        {
            // Keys the store by the channel-base destination, the same destination where
            // InitializeSimulators registers the simulator.
            ParameterStore.CreateStore((byte)GenericDeviceBase.DestinationFilter.CHANNEL_BASE, 2);
        }

        #endregion

        #region Initialization

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            // Start and stop pass only the payload bytes, not the command, to the simulator found
            // for the destination.
            AddAction(DeviceConstants.Commands.KNA_CMD_STARTXYSCAN, (cmd, destination, bytes) => GetSimulation<KCubeNanoTrakSimulator>(destination).StartXYScan(bytes));
            AddAction(DeviceConstants.Commands.KNA_CMD_STOPXYSCAN, (cmd, destination, bytes) => GetSimulation<KCubeNanoTrakSimulator>(destination).StopXYScan(bytes));

            AddGetterSetter(DeviceConstants.Getters.PZSTAGE_GET_PIEZOY_RPT, DeviceConstants.Setters.PZSTAGE_SET_PIEZOY_RPT, DeviceConstants.Requests.PZSTAGE_REQ_PIEZOY_RPT);
            AddGetterSetter(DeviceConstants.Getters.PZSTAGE_GET_PIEZOYSTATUSUPDATE_RPT, DeviceConstants.Setters.PZSTAGE_SET_PIEZOYSTATUSUPDATE_RPT, DeviceConstants.Requests.PZSTAGE_REQ_PIEZOYSTATUSUPDATE_RPT);
            AddGetterSetter(DeviceConstants.Getters.PZSTAGE_GET_PIEZOYSTATUSBITS_RPT, DeviceConstants.Setters.PZSTAGE_SET_PIEZOYSTATUSBITS_RPT, DeviceConstants.Requests.PZSTAGE_REQ_PIEZOYSTATUSBITS_RPT);

            AddGetterSetter(DeviceConstants.Getters.PZSTAGE_IOSETY_GET_INPUTVOLTSSCALE_RPT, DeviceConstants.Setters.PZSTAGE_IOSETY_SET_INPUTVOLTSSCALE_RPT, DeviceConstants.Requests.PZSTAGE_IOSETY_REQ_INPUTVOLTSSCALE_RPT);
            AddGetterSetter(DeviceConstants.Getters.PZSTAGE_IOSETY_GET_OUTPUTVOLTSSCALE_RPT, DeviceConstants.Setters.PZSTAGE_IOSETY_SET_OUTPUTVOLTSSCALE_RPT, DeviceConstants.Requests.PZSTAGE_IOSETY_REQ_OUTPUTVOLTSSCALE_RPT);

            // Trigger selection and pin direction use the channel-aware registration. The Y report
            // and scale triples above use plain AddGetterSetter.
            AddGetterSetterWithChannel(DeviceConstants.Getters.PZSTAGE_GET_TRIGSELECT, DeviceConstants.Setters.PZSTAGE_SET_TRIGSELECT, DeviceConstants.Requests.PZSTAGE_REQ_TRIGSELECT);
            AddGetterSetterWithChannel(DeviceConstants.Getters.PZSTAGE_GET_PINDIRN, DeviceConstants.Setters.PZSTAGE_SET_PINDIRN, DeviceConstants.Requests.PZSTAGE_REQ_PINDIRN);

            // The interlock getter is paired with the EEPROM setter and request, after all the
            // NanoTrak-specific entries.
            AddGetterSetter(DeviceConstants.Getters.MOT_ENGAGE_MOVE_INTERLOCKS_EX, DeviceConstants.Setters.MOT_SET_EEPROMPARAMS, DeviceConstants.Requests.MOT_GET_EEPROMPARAMS);
        }

        protected override bool InitializeSimulators()
        {
            KCubeNanoTrakSimulator sim = new KCubeNanoTrakSimulator(DeviceID, DeviceType, (byte)GenericDeviceBase.DestinationFilter.CHANNEL_BASE, this);
            sim.PopulateHeader((byte)GenericDeviceBase.DestinationFilter.CHANNEL_BASE, (uint)DeviceID, "KNA101", 0x0014, new GenericModules.DeviceVersion((byte)HardwareVersion, 0x00, 0x01), DeviceTypeName, (ushort)HardwareVersion, 0x0000, 0x0000, 0x2);
            // The simulator is registered only when InitializeSimulation succeeds.
            if (sim.InitializeSimulation(DeviceID))
            {
                AddSimulation((byte)GenericDeviceBase.DestinationFilter.CHANNEL_BASE, sim);
            }
            // True only if exactly one simulation is registered, so a failed initialization
            // reports failure.
            return SimulatorCount == 1;
        }
        #endregion
    }
}
