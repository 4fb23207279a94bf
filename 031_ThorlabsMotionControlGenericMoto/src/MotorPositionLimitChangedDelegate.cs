/*
 * Handler signature that passes the sender and MotorLimitChangedEventArgs.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI
{
    public delegate void MotorPositionLimitChangedDelegate(object sender, MotorLimitChangedEventArgs e);
}
