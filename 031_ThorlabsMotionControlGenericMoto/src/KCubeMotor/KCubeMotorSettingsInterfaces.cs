/*
 * Combines settings interfaces into one interface per KCube motor kind: DC, brushless and stepper.
 * None declares members of its own, so an implementing type must supply every member of the listed
 * interfaces.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor
{
    using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;

    public interface IKCubeDCMotorDeviceSettings : IDCServoSettings, IPhysicalDeviceSettings, IRotationalDeviceSettings, IKCubeMMISettings, IKCubeTriggerParamsSettings
    {
    }

    /// <summary>
    /// Unlike the DC and stepper sets, the brushless set omits IPhysicalDeviceSettings.
    /// </summary>
    public interface IKCubeBrushlessMotorDeviceSettings : IRotationalDeviceSettings, IKCubeMMISettings, IKCubeTriggerParamsSettings, IBrushlessStageAxis,
        IBrushlessPositionLoopSettings, IKCubeBrushlessCurrentLoopSettings, IBrushlessElectricOutputSettings, IBrushlessTrackSettleSettings, IBrushlessVelocityProfileSettings
    {
    }

    public interface IKCubeStepperMotorDeviceSettings : IPhysicalDeviceSettings, IRotationalDeviceSettings, IKCubeMMISettings, IKCubeTriggerParamsSettings,
        IStepperVelocityProfileDeviceSettings, ICalibrationDeviceSettings, IPIDLoopEncoderSettings
    {
    }
}
