/*
 * Registers the quad device's command handlers so that each message goes to the QuadSimulator at
 * its destination bay, and creates the sub-parameter store that QUAD_SET_PARAMS and
 * QUAD_GET_PARAMS use. After a parameter set, DoOnSet chooses how the simulator reacts, based on
 * the sub-parameter id.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    public abstract class GenericQuadDevice : GenericDeviceType2
    {

        protected GenericQuadDevice(LookupID simulationTypeID, string deviceName, long deviceID, string serialNumber, int hardwareVersion)
            : base(simulationTypeID, deviceName, deviceID, serialNumber, hardwareVersion)
        {
            // Storage exists only for these nine sub-parameter ids, and DoOnSet reacts to three of
            // them: 7, D and 1D.
            ParameterStore2.CreateSubStore(new List<DeviceConstants.SubParameters>
            { DeviceConstants.SubParameters.Parameter1, DeviceConstants.SubParameters.Parameter3, DeviceConstants.SubParameters.Parameter5, DeviceConstants.SubParameters.Parameter7, DeviceConstants.SubParameters.Parameter9, DeviceConstants.SubParameters.ParameterB,
                DeviceConstants.SubParameters.ParameterD, DeviceConstants.SubParameters.ParameterE, DeviceConstants.SubParameters.Parameter1D
            });
        }

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();

            // Both actions look up the simulator for each message from its destination byte, so
            // each bay answers from its own state.
            AddAction(DeviceConstants.Commands.QUAD_SET_EEPROMPARAMS, (cmd, destination, bytes) => GetSimulation<QuadSimulator>(destination).EEPROMParams(cmd));
            AddAction(DeviceConstants.Commands.QUAD_ACK_STATUSUPDATE, (cmd, destination, bytes) => GetSimulation<QuadSimulator>(destination).AckStatus(cmd));

            // setParams getter / setter
            AddSubGetterSetter(DeviceConstants.Getters.QUAD_GET_PARAMS, DeviceConstants.Setters.QUAD_SET_PARAMS, DeviceConstants.Requests.QUAD_REQ_PARAMS, DoOnSet);

            // statusUpdateGetter
            AddGetterSetter(DeviceConstants.Getters.QUAD_GET_STATUSUPDATE, DeviceConstants.Setters.QUAD_SET_STATUSUPDATE, DeviceConstants.Requests.QUAD_REQ_STATUSUPDATE);
        }

        /// <summary>
        /// This is the callback given to AddSubGetterSetter. For QUAD_GET_PARAMS it runs the
        /// matching simulator step and returns that step's result. Any other getter or
        /// sub-parameter id returns false.
        /// </summary>
        private bool DoOnSet(byte b, DeviceConstants.Getters getters, DeviceConstants.SubParameters paramID)
        {
            if (getters == DeviceConstants.Getters.QUAD_GET_PARAMS)
            {
                switch (paramID)
                {

                    case DeviceConstants.SubParameters.Parameter7:
                        return GetSimulator(b).SimulateOperatingMode();
                    case DeviceConstants.SubParameters.ParameterD:
                        return GetSimulator(b).SimulateDemandedPos();
                    case DeviceConstants.SubParameters.Parameter1D:
                        return GetSimulator(b).SimulateClosedLoopPosition();
                }
            }
            return false;
        }

        /// <summary>
        /// Typed shortcut that DoOnSet uses to reach the QuadSimulator for a bay address.
        /// </summary>
        public QuadSimulator GetSimulator(byte bayAddress)
        {
            return GetSimulation<QuadSimulator>(bayAddress);
        }
    }
}
