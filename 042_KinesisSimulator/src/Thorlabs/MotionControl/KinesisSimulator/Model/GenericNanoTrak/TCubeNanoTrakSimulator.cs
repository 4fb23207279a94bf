using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericNanoTrak
{
    /// <summary>
    /// <see cref="NanoTrakSimulator"/> for a T-Cube NanoTrak.
    /// </summary>
    public class TCubeNanoTrakSimulator : NanoTrakSimulator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TCubeNanoTrakSimulator"/> class.
        /// </summary>
        /// <param name="deviceID">The device ID.</param>
        /// <param name="deviceType">Type of the device.</param>
        /// <param name="deviceAddress">The device address.</param>
        /// <param name="genericQuad">The generic quad.</param>
        public TCubeNanoTrakSimulator(long deviceID, int deviceType, byte deviceAddress, TCubeNanoTrak genericQuad) : base(deviceID, deviceType, deviceAddress, genericQuad)
        {
        }

        /// <inheritdoc />
        public override bool InitializeSimulation(long deviceID)
        {
            // The defaults are stored before the base initialization runs, so the base sees these
            // values already in place. The final argument marks each value as new data.
            NanoTrak.UpdateData(DeviceConstants.Getters.NT_GET_NT_OUTPUT, DeviceAddress, (short)100, true);
            NanoTrak.UpdateData(DeviceConstants.Getters.NT_GET_NT_VOLTAGEOUT, DeviceAddress, new NT_IOSettings() { lowVoltageOutRange = NT_VoltageRange.NT_VoltageRange_5v, lowVoltageOutputRoute = NT_OutputVoltageRoute.NT_SMAOnly }, true);
            NanoTrak.UpdateData(DeviceConstants.Getters.NT_GET_NT_LOWPASS_FILTER, DeviceAddress, new NT_LowPassFilterParameters() { param1 = NT_LowPassFrequency.NT_LowPass_100Hz, param2 = NT_LowPassFrequency.NT_LowPassNone, param3 = NT_LowPassFrequency.NT_LowPassNone, param4 = NT_LowPassFrequency.NT_LowPassNone, param5 = NT_LowPassFrequency.NT_LowPassNone, }, true);
            // The result of the base initialization is returned unchanged, so any failure there is
            // reported to the caller.
            return base.InitializeSimulation(deviceID);
        }
    }
}
