/*
 * Writes default values for this benchtop NanoTrak's parameter queries, each keyed by a getter
 * constant and this unit's DeviceAddress, and then runs the shared base initialisation. The 75 V
 * output limit and the matching voltage-limit setting are seeded together so the two queries
 * agree.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericNanoTrak
{
    public class BenchtopNanoTrakSimulator : NanoTrakSimulator
    {
        public BenchtopNanoTrakSimulator(long deviceID, int deviceType, byte deviceAddress, BenchtopNanoTrak genericQuad) : base(deviceID, deviceType, deviceAddress, genericQuad)
        {
        }

        /// <summary>
        /// Defaults are written before base.InitializeSimulation runs, and its result is what this
        /// method returns.
        /// </summary>
        public override bool InitializeSimulation(long deviceID)
        {
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_MAXOUTVOLTS, DeviceAddress, (short)75, true);
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_TPZ_IOSETTINGS, DeviceAddress, new GenericPiezo.PiezoTPZIO()
            {
                VoltageLimit = GenericPiezo.VoltageLimits.VoltageLimit_75,
                HunAnalogueInput = GenericPiezo.HubInputs.External_SMA
            }, true);
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_POSCONTROLMODE, DeviceAddress, (byte)1, true);
            // Only the first filter slot is set to 100 Hz. The other four slots are set to none.
            NanoTrak.UpdateData(DeviceConstants.Getters.PZ_GET_LPFILTER, DeviceAddress, new NT_LowPassFilterParameters()
            {
                param1 = NT_LowPassFrequency.NT_LowPass_100Hz,
                param2 = NT_LowPassFrequency.NT_LowPassNone,
                param3 = NT_LowPassFrequency.NT_LowPassNone,
                param4 = NT_LowPassFrequency.NT_LowPassNone,
                param5 = NT_LowPassFrequency.NT_LowPassNone,
            }, true);
            NanoTrak.UpdateData(DeviceConstants.Getters.NT_GET_HOME, DeviceAddress, (short)0x201, true);
            return base.InitializeSimulation(deviceID);
        }
    }
}
