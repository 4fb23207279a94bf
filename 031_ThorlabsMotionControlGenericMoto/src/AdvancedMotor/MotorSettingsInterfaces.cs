namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;

    public interface IDCMotorDeviceSettings : IDCServoSettings, IPhysicalDeviceSettings, IRotationalDeviceSettings
    {
    }

    public interface IBrushlessMotorDeviceSettings : IRotationalDeviceSettings
    {
    }

    public interface IBrushlessTunedMotorSettings
    {
    }
}
