/*
 * Handler signature for max travel change events in the Piezo namespace.
 */
namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    public delegate void MaxTravelChangedDelegate(object sender, MaxTravelEventArgs e);
}
