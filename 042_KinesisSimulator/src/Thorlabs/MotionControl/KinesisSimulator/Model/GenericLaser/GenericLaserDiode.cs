using System.Collections.Generic;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    /// <summary>
    /// A GenericLaserDiode is a <see cref="GenericDeviceType1" /> specifically for Laser Diode devices. This contains the logic to translate
    /// a command message between a prospective SCADA system and the simulations of the Laser Diode device.
    /// </summary>
    /// <seealso cref="GenericDeviceType1" />
    public abstract class GenericLaserDiode : GenericLaserDevice<LaserDiodeStatus>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GenericLaserDiode"/> class.
        /// </summary>
        /// <param name="simulationTypeID">The simulation type lookup identifier.</param>
        /// <param name="deviceTypeName">Name of the device type.</param>
        /// <param name="deviceID">The device identifier.</param>
        /// <param name="serialNumber">The serial number.</param>
        protected GenericLaserDiode(GenericDeviceBase.LookupID simulationTypeID, string deviceTypeName, long deviceID, string serialNumber) : base(simulationTypeID, deviceTypeName, deviceID, serialNumber)
        {
            // Only these sub-parameters get their own storage for laser diodes. The set differs
            // from the laser source sub-store.
            ParameterStore2.CreateSubStore(new List<DeviceConstants.SubParameters> { DeviceConstants.SubParameters.Parameter1, DeviceConstants.SubParameters.Parameter4, DeviceConstants.SubParameters.Parameter5, DeviceConstants.SubParameters.Parameter7, DeviceConstants.SubParameters.ParameterA, DeviceConstants.SubParameters.ParameterB, DeviceConstants.SubParameters.ParameterD });
        }

        /// <inheritdoc />
        protected override void InitializeCommandHandlers()
        {
            // The base handlers are registered before the laser diode commands are added.
            base.InitializeCommandHandlers();
            // Open-loop and closed-loop mode share one simulator method and differ only in the
            // flag passed.
            AddAction(DeviceConstants.Commands.LAD_OPENLOOP, (cmd, destination, bytes) => GetSimulation<LaserDiodeSimulator>(destination).SetClosedLoop(false));
            AddAction(DeviceConstants.Commands.LAD_CLOSEDLOOP, (cmd, destination, bytes) => GetSimulation<LaserDiodeSimulator>(destination).SetClosedLoop(true));
            AddAction(DeviceConstants.Commands.LAD_MAX_CURRENT_ADJUST, (cmd, destination, bytes) => GetSimulation<LaserDiodeSimulator>(destination).SetMaxCurrentAdjust(bytes));
            AddAction(DeviceConstants.Commands.LAD_FIND_TIA_GAIN, (cmd, destination, bytes) => GetSimulation<LaserDiodeSimulator>(destination).FindTIAGain(bytes));
            AddAction(DeviceConstants.Commands.LAD_TIA_GAIN_ADJUST, (cmd, destination, bytes) => GetSimulation<LaserDiodeSimulator>(destination).TIAGainAdjust(cmd, bytes));

            AddAction(DeviceConstants.Commands.LAD_ACK_STATUSUPDATE, (cmd, destination, bytes) => GetSimulation<LaserDiodeSimulator>(destination).AckStatus(cmd));

            // Only the max current digital pot setter has a DoOnSet callback. The calibration
            // position is read-only.
            AddGetterSetter(DeviceConstants.Getters.LAD_GET_MAX_CURRENT_DIGPOT, DeviceConstants.Setters.LAD_SET_MAX_CURRENT_DIGPOT, DeviceConstants.Requests.LAD_REQ_MAX_CURRENT_DIGPOT, DoOnSet);
            AddGetterSetter(DeviceConstants.Getters.LAD_GET_CALIBPOSITION, DeviceConstants.Setters.None, DeviceConstants.Requests.LAD_REQ_CALIBPOSITION);
        }

        /// <summary>
        /// Performs functionality when one of the registered setters is executed.
        /// </summary>
        /// <param name="b">The bay the command is coming from.</param>
        /// <param name="getters">The getters.</param>
        /// <returns><c>true</c> if the simulation was updated.</returns>
        protected bool DoOnSet(byte b, DeviceConstants.Getters getters)
        {
            // The cast to the T-Cube simulator means that any other laser diode simulator yields
            // null here. In that case the digital pot set returns false and no simulation is run.
            var laserDiodeSimulator = GetSimulator(b) as TCubeLaserDiodeSimulator;
            if (getters == DeviceConstants.Getters.LAD_GET_MAX_CURRENT_DIGPOT)
            {
                if (laserDiodeSimulator != null)
                {
                    return laserDiodeSimulator.SimulateMaxCurrentDigPot();
                }
            }
            return false;
        }

        /// <summary>
        /// Performs functionality when one of the registered setters is executed.
        /// </summary>
        /// <param name="b">The bay the command is coming from.</param>
        /// <param name="getters">The getters.</param>
        /// <param name="paramID">The parameter identifier.</param>
        /// <returns><c>true</c> if the simulation was updated.</returns>
        protected override bool DoOnSet(byte b, DeviceConstants.Getters getters, DeviceConstants.SubParameters paramID)
        {
            // Only the power set point (Parameter1) and the calibration factor (ParameterD)
            // trigger simulation work. Every other sub-parameter, a different getter, or a failed
            // cast returns false.
            var laserDiodeSimulator = GetSimulator(b) as LaserDiodeSimulator;
            if (getters == DeviceConstants.Getters.LA_GET_PARAMS)
            {
                if (laserDiodeSimulator != null)
                {
                    switch (paramID)
                    {
                        case DeviceConstants.SubParameters.Parameter1:
                            return laserDiodeSimulator.SimulatePowerSetPoint();
                        case DeviceConstants.SubParameters.ParameterD:
                            return laserDiodeSimulator.SimulateCalibFactor();
                    }
                }

            }
            return false;
        }
    }
}
