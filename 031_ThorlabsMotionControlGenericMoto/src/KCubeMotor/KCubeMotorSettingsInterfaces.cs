namespace Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor
{
    public interface IKCubeDCMotorDeviceSettings
    {
    }

    public interface IKCubeBrushlessMotorDeviceSettings
    {
    }

    public interface IKCubeStepperMotorDeviceSettings
    {
    }
}
