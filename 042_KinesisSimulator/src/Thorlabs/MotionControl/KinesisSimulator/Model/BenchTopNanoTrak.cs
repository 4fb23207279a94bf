/*
 * Simulates a single-unit benchtop NanoTrak. The constructor fixes the BENCHTOP model type and the
 * type name. InitializeCommandHandlers adds NanoTrak-specific getter, setter and request code
 * triples before the base handlers. InitializeSimulators builds one simulator at address 0x50, and
 * initialization succeeds only when that one simulator was added.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericNanoTrak;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class BenchtopNanoTrak : GenericNanoTrakDevice
    {
        #region Construction

        /// <summary>
        /// Passes BENCHTOP and the fixed DeviceTypeName to the base, with the literal 1, 1 in place
        /// of caller-supplied counts.
        /// </summary>
        public BenchtopNanoTrak(GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber, int hardwareVersion)
            : base(DeviceConstants.ModelTypes.BENCHTOP, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, 1, hardwareVersion)
        {
        }

        public static int DeviceTypeID => 0x16;
        public static string DeviceTypeName => "BNT001 NanoTrak Unit";
        public override int DeviceType => DeviceTypeID;

        #endregion

        #region Initialization

        protected override void InitializeCommandHandlers()
        {
            AddGetterSetter(DeviceConstants.Getters.TIA_GET_HVGAIN, DeviceConstants.Setters.TIA_SET_HVGAIN, DeviceConstants.Requests.TIA_REQ_HVGAIN);
            AddGetterSetter(DeviceConstants.Getters.PZS_GET_TRACKINGPARAMS, DeviceConstants.Setters.PZS_SET_TRACKINGPARAMS, DeviceConstants.Requests.PZS_REQ_TRACKINGPARAMS);
            AddGetterSetter(DeviceConstants.Getters.PZS_GET_POSITIONFEEDBACKSOURCE, DeviceConstants.Setters.PZS_SET_POSITIONFEEDBACKSOURCE, DeviceConstants.Requests.PZS_REQ_POSITIONFEEDBACKSOURCE);

            // Output max travel is given NOT_A_SETTER, so only its getter and request codes are
            // paired here.
            AddGetterSetter(DeviceConstants.Getters.PZS_GET_OUTPUTMAXTRAVEL, DeviceConstants.Setters.NOT_A_SETTER, DeviceConstants.Requests.PZS_REQ_OUTPUTMAXTRAVEL);

            AddGetterSetter(DeviceConstants.Getters.PZS_GET_FEEDBACKLOOPPARAMS, DeviceConstants.Setters.PZS_SET_FEEDBACKLOOPPARAMS, DeviceConstants.Requests.PZS_REQ_FEEDBACKLOOPPARAMS);
            // The base handlers are added after these, while the piezo classes call the base
            // first.
            base.InitializeCommandHandlers();
        }

        protected override bool InitializeSimulators()
        {
            BenchtopNanoTrakSimulator simulator = new BenchtopNanoTrakSimulator(DeviceID, DeviceType, 0x50, this);
            simulator.PopulateHeader(0x50, (uint)DeviceID, "BNT001", 0x14, new DeviceVersion((byte)HardwareVersion, 0, 9), DeviceTypeName, (ushort)HardwareVersion, 0, 0, 2);
            if (simulator.InitializeSimulation(DeviceID))
                AddSimulation(0x50, simulator);

            // False when InitializeSimulation failed, because AddSimulation is then skipped.
            return SimulatorCount == 1;
        }

        #endregion
    }
}
