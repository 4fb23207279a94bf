using System.Dynamic;
using System.Runtime.CompilerServices;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using DeviceConstants = Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    /// <summary>
    /// Command routing shared by the laser devices. Each handler looks up the
    /// LaserSimulator&lt;T&gt; for the destination address and forwards to it.
    /// </summary>
    public abstract class GenericLaserDevice<T> : GenericDeviceType2 where T : LaserStatus
    {
        /// <summary>
        /// Setter hook for the laser parameter sub-messages; each device type supplies its own
        /// handling.
        /// </summary>
        protected abstract bool DoOnSet(byte b, DeviceConstants.Getters getters, DeviceConstants.SubParameters paramID);

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="GenericLaserDevice{T}" /> class.
        /// </summary>
        /// <param name="simulationTypeID">The simulation type id.</param>
        /// <param name="deviceTypeName">Name of the device type.</param>
        /// <param name="deviceID">The device unique id.</param>
        /// <param name="serialNumber">The serial number.</param>
        protected GenericLaserDevice(LookupID simulationTypeID, string deviceTypeName, long deviceID, string serialNumber)
            : base(simulationTypeID, deviceTypeName, deviceID, serialNumber, 1)
        {
        }

        #endregion Constructors

        #region Initialization

        /// <summary>
        ///     Initializes the command handlers.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            // The base handlers are registered first, so the laser-specific registrations below
            // come after them.
            base.InitializeCommandHandlers();
            AddAction(DeviceConstants.Commands.LA_ENABLEOUTPUT, (cmd, destination, bytes) => GetSimulation<LaserSimulator<T>>(destination).EnableLaser(true));
            AddAction(DeviceConstants.Commands.LA_DISABLEOUTPUT, (cmd, destination, bytes) => GetSimulation<LaserSimulator<T>>(destination).EnableLaser(false));
            // EEPROMParams only logs the request and returns false.
            AddAction(DeviceConstants.Commands.LA_SET_EEPROMPARAMS, (cmd, destination, bytes) => GetSimulation<LaserSimulator<T>>(destination).EEPROMParams(cmd));
            AddSubGetterSetter(DeviceConstants.Getters.LA_GET_PARAMS,
                DeviceConstants.Setters.LA_SET_PARAMS,
                DeviceConstants.Requests.LA_REQ_PARAMS,
                DoOnSet);

        }

        public LaserSimulator<T> GetSimulator(byte bayAddress)
        {
            return GetSimulation<LaserSimulator<T>>(bayAddress);
        }

        #endregion Initialization
    }
}
