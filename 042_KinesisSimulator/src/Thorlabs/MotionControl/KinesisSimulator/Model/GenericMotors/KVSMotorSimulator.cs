/*
 * Simulates a DC motor with fixed scaling that does not depend on the device settings. The
 * converter is always built from a pitch of 0.1, 20050 steps per mm and a gearbox ratio of 0.1.
 * After the base initialization succeeds, it seeds the linear encoder resolution from the same
 * steps-per-mm value, along with default track-settle parameters.
 */
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    public class KVSMotorSimulator : DCMotorSimulator
    {
        /// <summary>
        /// Used by both the converter and the encoder resolution, so the two stay consistent.
        /// </summary>
        private const int StepsPerMM = 20050;
        
        private static readonly decimal Pitch = 0.1M; // Pitch of 0.1 mm
        private static readonly decimal GearboxRatio = 0.1M; // Gearbox ratio 0.1
        
        public KVSMotorSimulator(long deviceID, int deviceType, byte deviceAddress, GenericMotorDevice genericMotor) : base(deviceID,
            deviceType, deviceAddress, genericMotor)
        {
        }

        public override bool InitializeSimulation(long deviceID, string actuator, MotorVersion motorVersion)
        {
            if (!base.InitializeSimulation(deviceID, actuator, motorVersion))
                return false;
            
            GenericMotor.UpdateData<LinearEncoderResolution>(DeviceConstants.Getters.MOT_GET_LINEARENCODERCONFIGPARAMS, DeviceAddress, DeviceSettingsExt.LinearEncoderResolution(StepsPerMM), true);
            GenericMotor.UpdateData<BrushlessTrackSettleParameters>(DeviceConstants.Getters.MOT_GET_TRACKSETTLEPARAMS, DeviceAddress, DeviceSettingsExt.TrackSettleParameters(), true);

            return true;
        }

        /// <summary>
        /// Ignores settings and motorVersion, so every instance gets an identical converter.
        /// </summary>
        protected override DeviceUnitConverter CreateDeviceUnitConverter(XmlDeviceSettings settings, MotorVersion motorVersion)
        {
            return new DCDeviceUnitConverter(Pitch, StepsPerMM, GearboxRatio, false);
        }
        
    }
}
