/*
 * Bundles per-capability settings interfaces into one interface for each motor family: DC,
 * brushless and tuned brushless. The tuned brushless set differs from the plain one by using array
 * forms of the position and current loop settings, and LCD move settings in place of hardware
 * triggering.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;

    public interface IDCMotorDeviceSettings : IDCServoSettings, IPhysicalDeviceSettings, IRotationalDeviceSettings, IPotentiometerDeviceSettings, IButtonDeviceSettings
    {
    }

    public interface IBrushlessMotorDeviceSettings : IRotationalDeviceSettings, IBrushlessStageAxis, IBrushlessPositionLoopSettings, IBrushlessCurrentLoopSettings,
        IBrushlessElectricOutputSettings, IBrushlessTrackSettleSettings, IBrushlessVelocityProfileSettings, IJoystickDeviceSettings, IHardwareTriggeringSettings
    {
    }

    public interface IBrushlessTunedMotorSettings : IRotationalDeviceSettings, IBrushlessStageAxis, IBrushlessPositionLoopSettingsArray, IBrushlessCurrentLoopSettingsArray,
        IBrushlessElectricOutputSettings, IBrushlessTrackSettleSettings, IBrushlessVelocityProfileSettings, IJoystickDeviceSettings, ILCDMoveSettings
    {
    }
}
