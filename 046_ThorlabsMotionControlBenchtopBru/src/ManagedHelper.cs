/*
 * Defines an empty helper class whose only member is a parameterless constructor.
 */
namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI
{
    public class ManagedHelper
    {
        public ManagedHelper() { }
    }
}
