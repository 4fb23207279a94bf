namespace Thorlabs.MotionControl.KinesisSimulator.Model.BenchtopBrushless
{
    using System;

    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

    /// <summary>
    /// The beanch top brushless bbd 301.
    /// </summary>
    public class BenchtopBrushlessBBD301 : BenchtopBrushlessBBD3Series
    {

        #region Public Fields

        /// <summary>
        /// The device description.
        /// </summary>
        public const string DEVICE_DESCRIPTION = "BBD301 Motor Controller";

        /// <summary>
        /// The device type id.
        /// </summary>
        public const int DEVICE_TYPE_ID = 0x67;

        /// <summary>
        /// The ethernet card address.
        /// </summary>
        public const byte ETHERNET_CARD_ADDRESS = 0x18;

        #endregion

        #region Construction/Destruction/Logging

        /// <summary>
        /// Initializes a new instance of the <see cref="BenchtopBrushlessBBD301"/> class.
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
        public BenchtopBrushlessBBD301(ConstructionDefinition definition, GenericDeviceBase.LookupID simulationTypeID, long deviceID, String serialNumber)
            : base(definition, simulationTypeID, deviceID, serialNumber, DEVICE_DESCRIPTION, "BBD301", 1, DEVICE_TYPE_ID, ETHERNET_CARD_ADDRESS)
        {
        }
        
        #endregion
    }
}
