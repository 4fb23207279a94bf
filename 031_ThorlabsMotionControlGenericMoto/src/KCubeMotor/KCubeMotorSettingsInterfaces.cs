namespace Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor
{
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;

    public interface IKCubeDCMotorDeviceSettings : IDCServoSettings, IPhysicalDeviceSettings, IRotationalDeviceSettings, IKCubeMMISettings
    {
    }

    public interface IKCubeBrushlessMotorDeviceSettings : IRotationalDeviceSettings, IKCubeMMISettings
    {
    }

    public interface IKCubeStepperMotorDeviceSettings : IPhysicalDeviceSettings, IRotationalDeviceSettings, IKCubeMMISettings
    {
    }
}
