namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public interface IDCMotorDeviceSettings
    {
    }

    public interface IBrushlessMotorDeviceSettings
    {
    }

    public interface IBrushlessTunedMotorSettings
    {
    }
}
