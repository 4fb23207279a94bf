namespace Thorlabs.MotionControl.Benchtop.StepperMotorCLI
{
    /// <summary>
    /// A class to provide helper functions
    /// </summary>
    public class ManagedHelper
    {
    }
}
