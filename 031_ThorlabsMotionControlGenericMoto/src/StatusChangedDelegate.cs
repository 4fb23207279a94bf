/*
 * Handler signature that passes the sender and StatusEventArgs.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI
{
    public delegate void StatusChangedDelegate(object sender, StatusEventArgs e);
}
