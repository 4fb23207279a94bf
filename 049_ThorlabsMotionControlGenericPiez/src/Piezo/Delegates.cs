/*
 * Declares the handler signature for piezo status change events.
 */
namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    using Thorlabs.MotionControl.DeviceManagerCLI;

    public delegate void PiezoStatusChangedDelegate(object sender, PiezoStatusEventArgs e);
}
