/*
 * Handler signature that passes the sender and StateChangedEventArgs.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI
{
    public delegate void MotorStateUpdateDelegate(object sender, StateChangedEventArgs e);
}
