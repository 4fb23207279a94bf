using Thorlabs.MotionControl.TCube.QuadUI.Model;

namespace Thorlabs.MotionControl.TCube.QuadUI.ViewModels.FactoryInterfaces
{
    /// <summary>
    /// Lets the view model open the notch filter tuner without depending on a concrete dialog.
    /// </summary>
    public interface IFilterTunerFactory
    {
        /// <summary>
        /// Shows the filter tuner for the device; true when the tuner was applied.
        /// </summary>
        bool ShowTuner(TCubeQuadModel device);
    }
}
