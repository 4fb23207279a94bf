/*
 * Simulates a DC motor that uses ExtendedDCStatus. After the base initialization succeeds, it
 * seeds the linear encoder resolution from 0x2710 (10000) steps per mm and a fractional step value
 * of 0.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    public class M30XYDCMotorSimulation : DCMotorSimulator
    {
        private int _stepsPerMM = 0x2710;

        /// <summary>
        /// Nullable, but set to 0 rather than null, and passed through as is.
        /// </summary>
        private short? _fractionalStepsPerMM = 0;

        public M30XYDCMotorSimulation(long deviceID, int deviceType, byte deviceAddress, GenericMotorDevice genericMotor) : base(deviceID,
            deviceType, deviceAddress, genericMotor, new ExtendedDCStatus())
        {
        }

        public override bool InitializeSimulation(long deviceID, string actuator, MotorVersion motorVersion)
        {
            if (!base.InitializeSimulation(deviceID, actuator, motorVersion))
                return false;

            GenericMotor.UpdateData<LinearEncoderResolution>(DeviceConstants.Getters.MOT_GET_LINEARENCODERCONFIGPARAMS, DeviceAddress, DeviceSettingsExt.LinearEncoderResolution(_stepsPerMM, _fractionalStepsPerMM), true);

            return true;
        }

    }
}
