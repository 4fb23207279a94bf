namespace Thorlabs.MotionControl.KinesisSimulator.Model.BenchtopBrushless
{
    using System;

    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

    /// <summary>
    /// The BeanchTop Brushless base.
    /// </summary>
    public abstract class BenchtopBrushlessBase : GenericMotorDevice
    {

        #region Construction/Destruction/Logging

        /// <summary>
        /// Initializes a new instance of the <see cref="BenchtopBrushlessBase"/> class.
        /// </summary>
        /// <param name="definition">
        /// The definition.
        /// </param>
        /// <param name="simulationTypeID">
        /// The simulation type id.
        /// </param>
        /// <param name="deviceID">
        /// The device id.
        /// </param>
        /// <param name="serialNumber">
        /// The serial number.
        /// </param>
        /// <param name="deviceTypeName">
        /// The device type name.
        /// </param>
        /// <param name="bays">
        /// The bays.
        /// </param>
        public BenchtopBrushlessBase(ConstructionDefinition definition, GenericDeviceBase.LookupID simulationTypeID, long deviceID, String serialNumber, string deviceTypeName, int bays)
            : base(
                definition, 
                DeviceConstants.MotorTypes.BRUSHLESS_MOTOR, 
                DeviceConstants.ModelTypes.BENCHTOP, 
                simulationTypeID, 
                deviceTypeName, 
                deviceID, 
                serialNumber,
                bays, 
                1, 
                1)
        {
        }

        #endregion

        #region InitCommandHandlers

        /// <summary>
        /// The initialize command handlers.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            // The base handlers are registered first so that this class's handlers are added after
            // them.
            base.InitializeCommandHandlers();
            // Adds the getter, setter and request trio that every benchtop brushless model answers
            // per channel.
            this.AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_TRIGGER, DeviceConstants.Setters.MOT_SET_TRIGGER, DeviceConstants.Requests.MOT_REQ_TRIGGER);
        }

        #endregion
    }
}
