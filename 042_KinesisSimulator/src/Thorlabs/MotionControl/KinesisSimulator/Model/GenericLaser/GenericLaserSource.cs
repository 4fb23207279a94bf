using System.Collections.Generic;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    /// <summary>
    /// A GenericLaserSource is a <see cref="GenericDeviceType1" /> specifically for Laser Source devices. This contains the logic to translate
    /// a command message between a prospective SCADA system and the simulations of a Laser Source device.
    /// </summary>
    /// <seealso cref="GenericDeviceType1" />
    public abstract class GenericLaserSource : GenericLaserDevice<LaserSourceStatus>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GenericLaserSource"/> class.
        /// </summary>
        /// <param name="simulationTypeID">The simulation type lookup identifier.</param>
        /// <param name="deviceTypeName">Name of the device type.</param>
        /// <param name="deviceID">The device identifier.</param>
        /// <param name="serialNumber">The serial number.</param>
        protected GenericLaserSource(GenericDeviceBase.LookupID simulationTypeID, string deviceTypeName, long deviceID, string serialNumber) : base(simulationTypeID, deviceTypeName, deviceID, serialNumber)
        {
            // Only these sub-parameters get their own storage for laser sources. Parameter9, which
            // holds the limits, is included in this set.
            ParameterStore2.CreateSubStore(new List<DeviceConstants.SubParameters> { DeviceConstants.SubParameters.Parameter1, DeviceConstants.SubParameters.Parameter3, DeviceConstants.SubParameters.Parameter5, DeviceConstants.SubParameters.Parameter7, DeviceConstants.SubParameters.Parameter9, DeviceConstants.SubParameters.ParameterB });
        }

        /// <inheritdoc />
        protected override void InitializeCommandHandlers()
        {
            // The base handlers are registered first, and the laser source commands are added
            // after them.
            base.InitializeCommandHandlers();
            AddAction(DeviceConstants.Commands.LA_ACK_STATUSUPDATE, (cmd, destination, bytes) => GetSimulation<LaserSourceSimulator>(destination).AckStatus(cmd));
            // The supply settings use Setters.Not_Available, so they can be requested and read but
            // not set through this handler.
            AddGetterSetter(DeviceConstants.Getters.LA_GET_4TSUPPLYSETTINGS, DeviceConstants.Setters.Not_Available, DeviceConstants.Requests.LA_REQ_4TSUPPLYSETTINGS);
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
            // Only the power set point (Parameter1) and the display mode (ParameterB) trigger
            // simulation work. Anything else, or a simulator that is not a laser source simulator,
            // returns false.
            var laserSourceSimulator = GetSimulator(b) as LaserSourceSimulator;
            if (getters == DeviceConstants.Getters.LA_GET_PARAMS)
            {
                if (laserSourceSimulator != null)
                {
                    switch (paramID)
                    {
                        case DeviceConstants.SubParameters.Parameter1:
                            return laserSourceSimulator.SimulatePowerSetPoint();
                        case DeviceConstants.SubParameters.ParameterB:
                            return laserSourceSimulator.SimulateDispMode();
                    }
                }

            }
            return false;
        }
    }
}
