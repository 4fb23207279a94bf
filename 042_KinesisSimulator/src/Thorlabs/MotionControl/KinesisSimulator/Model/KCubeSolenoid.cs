/*
 * Models a solenoid controller cube whose command table adds EEPROM, cycle, mode, button, state,
 * interlock, status, MMI and trigger handlers. One KCubeSolenoidSimulator, named after the device
 * type, is registered under key 80. Setting the solenoid state is wired to DoOnSet, which asks
 * that simulator whether the state changed. GetSimulator always fetches the same key-80 instance.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class KCubeSolenoid : SolenoidDevice
    {
        public static int DeviceTypeID => 68;
        public static string DeviceTypeName => "KSC101 Solenoid Controller";

        public KCubeSolenoid(GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber)
           : base(simulationTypeID, deviceID, serialNumber, DeviceTypeName) { }

        public override int DeviceType => DeviceTypeID;

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            // EEPROM parameter messages go to the simulation found for the message destination,
            // viewed as a SolenoidSimulator.
            AddAction(DeviceConstants.Commands.MOT_EEPROMPARAMS, (cmd, destination, bytes) => GetSimulation<SolenoidSimulator>(destination).EEPROMParams(cmd));
            AddGetterSetterWithChannel(Getters.MOT_GET_SOL_CYCLEPARAMS, Setters.MOT_SET_SOL_CYCLEPARAMS, Requests.MOT_REQ_SOL_CYCLEPARAMS);
            AddGetterSetterWithChannel(Getters.MOT_GET_AVMODES, Setters.MOT_SET_AVMODES, Requests.MOT_REQ_AVMODES);
            AddGetterSetterWithChannel(Getters.MOT_GET_BUTTONPARAMS, Setters.MOT_SET_BUTTONPARAMS, Requests.MOT_REQ_BUTTONPARAMS);
            AddGetterSetterWithChannel(Getters.MOT_GET_SOL_OPERMODE, Setters.MOT_SET_SOL_OPERMODE, Requests.MOT_REQ_SOL_OPERMODE);
            // Interlock, status update and status bits pass 0 as the setter, unlike the settings
            // entries around them.
            AddGetterSetterWithChannel(Getters.MOT_GET_SOL_INTERLOCK, 0, Requests.MOT_REQ_SOL_INTERLOCK);
            // The state trio is the only registration given the DoOnSet callback.
            AddGetterSetterWithChannel(Getters.MOT_GET_SOL_STATE, Setters.MOT_SET_SOL_STATE, Requests.MOT_REQ_SOL_STATE, DoOnSet);
            AddGetterSetterWithChannel(Getters.MOT_GET_STATUSUPDATE, 0, Requests.MOT_REQ_STATUSUPDATE);
            AddGetterSetterWithChannel(Getters.MOT_GET_STATUSBITS, 0, Requests.MOT_REQ_STATUSBITS);
            AddGetterSetterWithChannel(Getters.MOT_GET_KCUBEMMIPARAMS, Setters.MOT_SET_KCUBEMMIPARAMS, Requests.MOT_REQ_KCUBEMMIPARAMS);
            AddGetterSetterWithChannel(Getters.MOT_GET_KCUBETRIGIOCONFIG, Setters.MOT_SET_KCUBETRIGIOCONFIG, Requests.MOT_REQ_KCUBETRIGIOCONFIG);
            AddGetterSetterWithChannel(0, 0, Requests.HW_REQ_KCUBEMMILOCK);
        }

        protected override bool InitializeSimulators()
        {
            var sim = new KCubeSolenoidSimulator(DeviceID, DeviceType, 80, this);
            sim.PopulateHeader(80, (uint) DeviceID, "KSC101", 0,
                new DeviceVersion((byte) HardwareVersion, 0, 1), DeviceTypeName, (ushort) HardwareVersion, 0, 0, 1);
            if (sim.InitializeSimulation(DeviceID, DeviceTypeName))
                AddSimulation(80, sim);

            // Reports success only if the simulation was added after InitializeSimulation with the
            // device type name succeeded.
            return SimulatorCount == 1;
        }

        /// <summary>
        /// Returns true only when a simulator exists at key 80, the getter is MOT_GET_SOL_STATE and
        /// StateChanged reports true. The conditions short-circuit, so StateChanged is never called
        /// for other getters or a missing simulator.
        /// </summary>
        private bool DoOnSet(byte destination, Getters getters)
        {
            var sim = GetSimulator();
            return (sim != null) && (getters == Getters.MOT_GET_SOL_STATE) && sim.StateChanged();
        }

        public override SolenoidSimulator GetSimulator() => GetSimulation<SolenoidSimulator>(80);
    }
}
