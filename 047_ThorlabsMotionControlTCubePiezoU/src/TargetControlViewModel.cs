/*
 * Target control for the T-Cube piezo: it starts the generic target base in Control (travel) mode
 * and adds no behaviour of its own.
 */
using static Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels;

namespace Thorlabs.MotionControl.TCube.PiezoUI.ViewModels
{
    public sealed class TargetControlViewModel : TargetControlBaseViewModel
    {
        public TargetControlViewModel() :base(ControlDisplayModes.Control)
        {
        }
    }
}
