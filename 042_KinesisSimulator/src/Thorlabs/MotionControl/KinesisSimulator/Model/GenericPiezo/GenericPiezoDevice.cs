/*
 * Builds the command table shared by the simulated piezo controllers. Each entry binds a message
 * code either to an action on the addressed channel's PiezoSimulator or to a getter, setter and
 * request triple registered per channel. InitializeCommandHandlers keeps the base registrations
 * and then adds the piezo entries, with extra ones depending on ModelType and on the concrete
 * subclass. Entries that pass DoOnSet hand it to the base registration as a callback. DoOnSet
 * takes the destination byte and getter code, finds that bay's PiezoSimulator through GetSimulator
 * and asks it to simulate the matching output.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo
{
    public abstract class GenericPiezoDevice : GenericDeviceType1
    {
        #region Constructors

        /// <summary>
        /// Every device built through this constructor gets a TransportInfo in PipeServer mode, and
        /// the null argument is passed unchanged to the base.
        /// </summary>
        protected GenericPiezoDevice(DeviceConstants.ModelTypes modelType, LookupID simulationTypeID, string deviceName, long deviceID, string serialNumber, int bays, int channels, int hardwareVersion)
            : base(modelType, simulationTypeID, deviceName, deviceID, serialNumber, bays, channels, hardwareVersion, null, new TransportInfo(SimulationServer.CommsModeType.PipeServer))
        {
        }

        #endregion Constructors

        #region Methods
        // MANDATORY for all derivations!
        protected override void InitializeCommandHandlers()
        {
            // Calling the base first keeps the shared command entries; without it only the piezo
            // codes below would be registered.
            base.InitializeCommandHandlers();
            // Each action resolves the simulator from the destination byte of each message, so one
            // handler serves every channel and returns whatever that simulator returns.
            AddAction(DeviceConstants.Commands.PZ_START_LUTOUTPUT, (cmd, destination, bytes) => { return GetSimulation<PiezoSimulator>(destination).StartLUT(cmd, bytes); });
            AddAction(DeviceConstants.Commands.PZ_STOP_LUTOUTPUT, (cmd, destination, bytes) => { return GetSimulation<PiezoSimulator>(destination).StopLUT(cmd, bytes); });
            // EEPROM parameter writes go to CommandNotImplemented on the base simulator type, so
            // any channel simulator can answer them, not only a PiezoSimulator.
            AddAction(DeviceConstants.Commands.PZ_SET_EEPROMPARAMS, (cmd, destination, bytes) => { return GetSimulation<SimulatorBase>(destination).CommandNotImplemented(cmd); });
            AddAction(DeviceConstants.Commands.PZ_SET_LUTVALUETYPE, (cmd, destination, bytes) => { return GetSimulation<PiezoSimulator>(destination).SetLUTvalueType(cmd, bytes); });

            // Entries given DoOnSet register the channel simulation callback; those without it,
            // such as maximum output volts, register no callback here.
            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_MAXTRAVEL, DeviceConstants.Setters.PZ_SET_MAXTRAVEL, DeviceConstants.Requests.PZ_REQ_MAXTRAVEL, DoOnSet);
            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_POSCONTROLMODE, DeviceConstants.Setters.PZ_SET_POSCONTROLMODE, DeviceConstants.Requests.PZ_REQ_POSCONTROLMODE, DoOnSet);
            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_OUTPUTLUTIPARAMS, DeviceConstants.Setters.PZ_SET_OUTPUTLUTIPARAMS, DeviceConstants.Requests.PZ_REQ_OUTPUTLUTIPARAMS, DoOnSet);
            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_MAXOUTVOLTS, DeviceConstants.Setters.PZ_SET_MAXOUTVOLTS, DeviceConstants.Requests.PZ_REQ_MAXOUTVOLTS);
            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_POSITIONCONTROLLOOPPARAMS, DeviceConstants.Setters.PZ_POSITIONCONTROLLOOPSET, DeviceConstants.Requests.PZ_POSITIONCONTROLLOOPGET);
            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_BOWCORRECTION, DeviceConstants.Setters.PZ_BOWCORRECTIONSET, DeviceConstants.Requests.PZ_BOWCORRECTIONGET, DoOnSet);
            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_OUTPUTLUTSTATLOOPPARAMS, DeviceConstants.Setters.PZ_OUTPUTLUTSTATLOOPPARAMSSET, DeviceConstants.Requests.PZ_OUTPUTLUTSTATLOOPPARAMSGET);
            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_LUTVALUETYPE, DeviceConstants.Setters.PZ_SET_LUTVALUETYPE, DeviceConstants.Requests.PZ_REQ_LUTVALUETYPE);
            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_INNERPROPORTIONALGAIN, DeviceConstants.Setters.PZ_INNERPROPORTIONALGAINSET, DeviceConstants.Requests.PZ_INNERPROPORTIONALGAINGET);
            // Status bits and status update pass 0 as the setter code, so only a getter and a
            // request are given; StrainGaugeSimulator writes both of these getters with its
            // status.
            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_STATUSBITS, 0, DeviceConstants.Requests.PZ_REQ_STATUSBITS);
            AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_STATUSUPDATE, 0, DeviceConstants.Requests.PZ_REQ_STATUSUPDATE);

            // Soft limits are added only for the PiezoC model type.
            if (ModelType == DeviceConstants.ModelTypes.PiezoC)
            {
                AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_SOFTLIMITS, 0, DeviceConstants.Requests.PZ_REQ_SOFTLIMITS);
            }
            // Type tests pick the extra entries for the two benchtop precision piezo classes, and
            // a subclass of either also matches.
            if (this is BenchtopPrecisionPiezo001 || this is BenchtopPrecisionPiezo102)
            {
                AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_DCLOOPPARAMS, DeviceConstants.Setters.PZ_SET_DCLOOPPARAMS, DeviceConstants.Requests.PZ_REQ_DCLOOPPARAMS, DoOnSet);
                AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_POSLOOPDISPLAYPARAMS, DeviceConstants.Setters.PZ_SET_POSLOOPDISPLAYPARAMS, DeviceConstants.Requests.PZ_REQ_POSLOOPDISPLAYPARAMS);
                AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_VOLTLOOPDISPLAYPARAMS, DeviceConstants.Setters.PZ_SET_VOLTLOOPDISPLAYPARAMS, DeviceConstants.Requests.PZ_REQ_VOLTLOOPDISPLAYPARAMS);

                // Material selection is registered only for the 102 class.
                if (this is BenchtopPrecisionPiezo102)
                {
                    AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_SELECT_TPZ_MATERIAL, 0, DeviceConstants.Requests.PZ_REQ_TPZ_MATERIAL);
                }
            }
        }

        /// <summary>
        /// Returns the channel simulator's result for the four getters listed. It returns false
        /// when the address has no PiezoSimulator, or when the getter is any other code, such as
        /// PZ_GET_MAXTRAVEL or PZ_BOWCORRECTION. Being virtual, it can be overridden by subclasses.
        /// </summary>
        protected virtual bool DoOnSet(byte destination, DeviceConstants.Getters getters)
        {
            var channel = GetSimulator(destination);
            if(channel != null)
            {
                switch (getters)
                {
                    case DeviceConstants.Getters.PZ_GET_OUTPUTPOS: return channel.SimulateOutputPosition();
                    case DeviceConstants.Getters.PZ_GET_OUTPUTVOLTS: return channel.SimulateOutputVoltage();
                    case DeviceConstants.Getters.PZ_GET_POSCONTROLMODE: return channel.SimulateControlMode();
                    case DeviceConstants.Getters.PZ_GET_OUTPUTLUT: return channel.SimulateOutputLUTsample();
                }
            }
            return false;
        }

        /// <summary>
        /// Typed lookup of the PiezoSimulator at a bay address; DoOnSet tests the result for null
        /// before using it.
        /// </summary>
        public PiezoSimulator GetSimulator(byte bayAddress)
        {
            return GetSimulation<PiezoSimulator>(bayAddress);
        }

        #endregion Methods
    }
}
