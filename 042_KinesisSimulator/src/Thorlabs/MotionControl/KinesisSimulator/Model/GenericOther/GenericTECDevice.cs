/*
 * Base for simulated temperature-controller devices. It keeps the construction definition and
 * creates six sub-parameter slots (1, 3, 5, 7, 9, B), which TECSimulator seeds later. It also
 * wires TEC commands to the TECSimulator at each message's destination bay. After a parameter
 * write, DoOnSet makes the simulator react to the new target, device type or display mode.
 * Simulation adds one actuator entry per channel to the XML description.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    public abstract class GenericTECDevice : GenericDeviceType2
    {
        public ConstructionDefinition ConstructionDefinition
        {
            get;
            protected set;
        }

        protected GenericTECDevice(ConstructionDefinition definition, LookupID simulationTypeID, string deviceName, long deviceID, string serialNumber)
           : base(simulationTypeID, deviceName, deviceID, serialNumber, 1)
        {
            // The definition is kept so that Simulation can list the channels. The hardware
            // version passed to the base is fixed at 1.
            ConstructionDefinition = definition;
            ParameterStore2.CreateSubStore(new List<SubParameters>
            {
                SubParameters.Parameter1, SubParameters.Parameter3, SubParameters.Parameter5, SubParameters.Parameter7, SubParameters.Parameter9, SubParameters.ParameterB
            });
        }

        /// <summary>
        /// Produce XML for the simulation
        /// </summary>
        /// <returns></returns>
        public override XmlSimulation Simulation()
        {
            var result = base.Simulation();
            // Actuator entries follow Channels in order, one per channel, and replace the list
            // held by the base result.
            result.Actuators =
                ConstructionDefinition.Channels.Select(
                    item => new XmlActuator { ActuatorName = item.ActuatorName }).ToList();
            return result;
        }

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            // Additional device specific messages

            AddAction(Commands.TEC_SET_EEPROMPARAMS, (cmd, destination, bytes) => GetSimulation<TECSimulator>(destination).EEPROMParams(cmd));
            AddAction(Commands.TEC_ACK_STATUSUPDATE, (cmd, destination, bytes) => GetSimulation<TECSimulator>(destination).AckStatus(cmd));

            // enable / disable control
            AddAction(Commands.TEC_SET_DISABLE, (cmd, destination, bytes) => GetSimulation<TECSimulator>(destination).SetChannelEnabled(false));
            // Enable and disable ignore the payload bytes. They only set the channel flag, which
            // republishes the status.
            AddAction(Commands.TEC_SET_ENABLE, (cmd, destination, bytes) => GetSimulation<TECSimulator>(destination).SetChannelEnabled(true));

            // setParams getter / setter
            AddSubGetterSetter(Getters.TEC_GET_PARAMS, Setters.TEC_SET_PARAMS, Requests.TEC_REQ_PARAMS, DoOnSet);

            // statusUpdateGetter
            AddGetterSetter(Getters.TEC_GET_STATUSUPDATE, Setters.TEC_SET_STATUSUPDATE, Requests.TEC_REQ_STATUSUPDATE);
        }

        /// <summary>
        /// For TEC_GET_PARAMS, sub-parameter 1 moves the ramp target, 5 updates the device type and
        /// current limit, and B updates the display flags. The other stored ids (3, 7, 9) and any
        /// other getter return false.
        /// </summary>
        private bool DoOnSet(byte b, Getters getters, SubParameters paramID)
        {
            if (getters == Getters.TEC_GET_PARAMS)
            {
                switch (paramID)
                {

                    case SubParameters.Parameter1:
                        return GetSimulator(b).SimulateTargetPosition();
                    case SubParameters.Parameter5:
                        return GetSimulator(b).SimulateDeviceType();
                    case SubParameters.ParameterB:
                        return GetSimulator(b).SimulateDisplayMode();
                }
            }
            return false;
        }


        public TECSimulator GetSimulator(byte bayAddress)
        {
            return GetSimulation<TECSimulator>(bayAddress);
        }
    }
}
