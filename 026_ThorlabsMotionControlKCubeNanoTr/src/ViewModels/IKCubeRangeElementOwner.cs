/*
 * Lets a range element tell its owner which TIA range to select, together with a setValue flag.
 */
using static Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters.KTIARangeParameters;

namespace Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels
{
    public interface IKCubeRangeElementOwner
    {
        void SetSelectedItem(KTIARange range, bool setValue);
    }
}
