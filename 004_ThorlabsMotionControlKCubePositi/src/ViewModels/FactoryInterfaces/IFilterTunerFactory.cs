using System.Windows;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.Model;
using Thorlabs.MotionControl.KCube.PositionAlignerUI;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels.FactoryInterfaces
{
    /// <summary>
    /// Lets view models open the notch filter tuner without depending on a concrete dialog.
    /// </summary>
    public interface IFilterTunerFactory
    {
        /// <summary>
        ///     Shows the filter tuner dialog
        /// </summary>
        /// <param name="device">The device model which has the notch filter setting</param>
        bool ShowTuner(KCubePositionAlignerModel device);
    }
}
