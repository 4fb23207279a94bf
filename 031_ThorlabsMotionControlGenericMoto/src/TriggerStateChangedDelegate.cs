/*
 * Handler signature that passes the sender and TriggerStateEventArgs.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI
{
    public delegate void TriggerStateChangedDelegate(object sender, TriggerStateEventArgs e);
}
