/*
 * Handler signature for status updates: the sender plus NanoTrak status event arguments.
 */
namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
  public delegate void NanoTrakStatusUpdateDelegate(object sender, NanoTrakStatusEventArgs e);
}
