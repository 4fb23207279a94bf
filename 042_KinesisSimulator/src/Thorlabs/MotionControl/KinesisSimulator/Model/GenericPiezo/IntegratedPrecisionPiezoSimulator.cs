/*
 * Simulates an integrated precision piezo channel. InitializeSimulation seeds the channel's I/O,
 * display, strain-gauge trigger, zero, travel and PID settings under this device address, then
 * hands the remaining setup to the base class. Voltages convert linearly between a 0–32767 count
 * and 150 V. UpdateSimulation models a zeroing run: for the first few calls it marks the follow
 * simulator as zeroing, and once its counter passes 5 it stops the run and sets the follow
 * simulator's zero flags, output position and output voltage.
 */
using System;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using DeviceConstants = Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.DeviceConstants;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo
{
    /// <summary>
    /// Simulator for an integrated precision piezo.
    /// </summary>
    public class IntegratedPrecisionPiezoSimulator : PiezoSimulator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IntegratedPrecisionPiezoSimulator" /> class.
        /// </summary>
        /// <param name="deviceID">The device type of the host piezo (lookup)</param>
        /// <param name="deviceType">The device type (mapped from ennumeration)</param>
        /// <param name="deviceAddress">The 'chanin' number</param>
        /// <param name="genericPiezo">The generic piezo.</param>
        public IntegratedPrecisionPiezoSimulator(long deviceID, int deviceType, byte deviceAddress, GenericPiezoDevice genericPiezo) :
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
            // Each item is stored with the initial flag set, before the base call, so the base
            // setup and any first reads find them present.
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_PPC_IO_SETTINGS, DeviceAddress,
                new PiezoPPCIOSettings()
                {
                    controlSrc = 0,
                    feedbackSrc = 1,
                    monitorOPBandwidth = 0,
                    monitorOPSig = 2,
                    FPBrightness = 1,
                    feedbackPolarity = 0
                },
                true);

            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_MMI_PARAMS, DeviceAddress,
                new MMIParameters()
                {
                    DisplayIntensity = 75,
                    DisplayTimeout = 10,
                    DisplayDimIntensity = 2
                },
                true);

            // Both triggers start disabled, and the limits span the whole short range, so no value
            // lies outside them.
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_STRAIN_TRIG, DeviceAddress,
                new StrainGaugeTrigger()
                {
                    Trig1Mode = TriggerMode.Trig_Disabled,
                    Trig1Polarity = TrigPolarity.Trig_Forward,
                    Trig2Mode = TriggerMode.Trig_Disabled,
                    Trig2Polarity = TrigPolarity.Trig_Forward,
                    LowerLimit = short.MinValue,
                    UpperLimit = short.MaxValue,
                    SmoothingSamples = 10,
                    reserved = ""
                },
                true);


            // Stored as a UInt16 here, unlike the short maximum travel stored below.
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_ZERO, DeviceAddress, (UInt16)2, true);
            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_MAXTRAVEL, DeviceAddress, maxTravel, true);

            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_PIDCONSTS, DeviceAddress, new PiezoPIDConsts()
            {
                PIDConstsP = 100,
                PIDConstsD = 100,
                PIDConstsDFc = 100,
                PIDConstsI = 100,
                PIDDerivFilterOn = 2
            }, true);

            GenericPiezo.UpdateData(DeviceConstants.Getters.PZ_GET_LOOPPARAMS, DeviceAddress, new PiezoPIDCriteria()
            {
                CriteriaID = 64, 
                PIDConstIndex = 1,
                TargetErrorWindow = 164
            }, true);
            return base.InitializeSimulation(deviceID, defaultMaxVoltage, maxTravel, integrationFactor);
        }

        /// <summary>
        /// Converts to voltage.
        /// </summary>
        /// <param name="number">The number.</param>
        /// <returns></returns>
        public override decimal ToVoltage(int number)
        {
            // Linear scale with a full count of 32767 equal to 150 V: 16384 gives about 75.002 V.
            // There is no clamp, so negative counts give negative voltages.
            return number * 150M / 32767M;
        }

        /// <summary>
        /// Froms the voltage.
        /// </summary>
        /// <param name="voltage">The voltage.</param>
        /// <returns></returns>
        public override int FromVoltage(decimal voltage)
        {
            // The cast truncates toward zero: 75 V gives 16383.5, which becomes 16383. There is no
            // clamp, so inputs above 150 V give counts above 32767.
            return (int)(voltage * 32767M / 150M);
        }

        /// <summary>
        /// Updates the Piezo simulation.
        /// </summary>
        protected override void UpdateSimulation()
        {
            // Any exception from stopping or from the follow simulator is caught and dropped, so
            // it never leaves this method.
            try
            {
                // Increments before the comparison, so a counter that starts at 0 reaches the stop
                // branch on the sixth call.
                if (++_simulationCounter > 5)
                {
                    // Stops first, then sets the follow simulator to the finished state with its
                    // position and voltage at 0.
                    Stop(false);

                    _followSimulator.SetZeroFlags(false,true);
                    _followSimulator.SetOutputPosition(0);
                    _followSimulator.SetOutputVoltage(0);
                }
                else
                {
                    // While the counter is 5 or less, the follow simulator's zero flags are set to
                    // (true, false) on every call.
                    _followSimulator.SetZeroFlags(true, false);
                }
            }
            catch (Exception)
            {
                
            }
        }
    }
}
