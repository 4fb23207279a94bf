using System;
using System.Linq;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using DeviceConstants = Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo
{
    /// <summary>
    /// Simulator for a benchtop piezo.
    /// </summary>
    public class BenchtopPiezoSimulator : PiezoSimulator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BenchtopPiezoSimulator" /> class.
        /// </summary>
        /// <param name="deviceID">The device type of the host piezo (lookup)</param>
        /// <param name="deviceType">The device type.</param>
        /// <param name="deviceAddress">The device address.</param>
        /// <param name="genericPiezo">The generic piezo.</param>
        public BenchtopPiezoSimulator(long deviceID, int deviceType, byte deviceAddress, GenericPiezoDevice genericPiezo) :
            base(deviceID, deviceType, deviceAddress, genericPiezo)
        {
            
        }

        /// <summary>
        /// Initializes the simulation.
        /// </summary>
        /// <returns>
        /// Whether it was successful or not
        /// </returns>
        public override bool InitializeSimulation(long deviceID, short defaultMaxVoltage, short maxTravel, short? integrationFactor = null)
        {
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_MAXTRAVEL, DeviceAddress, maxTravel, true);
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_TPZ_DISPSETTINGS, DeviceAddress, new PiezoTPZIO()
            {
                VoltageLimit = VoltageLimits.VoltageLimit_75,
                HunAnalogueInput = HubInputs.External_SMA
            }, true);

            return base.InitializeSimulation(deviceID, defaultMaxVoltage, maxTravel, integrationFactor);
        }

        /// <summary>
        /// Converts to voltage.
        /// </summary>
        /// <param name="voltage">The voltage.</param>
        /// <returns></returns>
        public override Decimal ToVoltage(int voltage)
        {
            var maxOptValue = GenericPiezo.RetrieveData<PiezoOutputMaxVolts>(DeviceConstants.Getters.PZ_GET_OUTPUTMAXVOLTS, DeviceAddress);
            // Until a maximum output voltage has been stored, every conversion returns 0.
            if (maxOptValue == null)
            {
                return 0;
            }
            // The stored maximum is in tenths of a volt; for example, 750 becomes 75 V.
            Decimal maxVoltage = maxOptValue.Value.Voltage / 10M;
            // Clamped to 0..max; with a 75 V maximum, a count of 32767 gives 75 V and negative
            // counts give 0.
            return Math.Min(Math.Max(voltage * maxVoltage / 32767M, 0M), maxVoltage);
        }
        /// <summary>
        /// Froms the voltage.
        /// </summary>
        /// <param name="voltage">The voltage.</param>
        /// <returns></returns>
        public override Int32 FromVoltage(decimal voltage)
        {
            var maxOptValue = GenericPiezo.RetrieveData<PiezoOutputMaxVolts>(DeviceConstants.Getters.PZ_GET_OUTPUTMAXVOLTS, DeviceAddress);
            if (maxOptValue == null)
            {
                return 0;
            }
            Decimal maxVoltage = maxOptValue.Value.Voltage / 10M;
            // Clamped to 0..32767 before truncation; with a 75 V maximum, 37.5 V gives 16383.
            return (int)(Math.Min(Math.Max(voltage * 32767M / maxVoltage, 0M), 32767M));
        }
    }
}
