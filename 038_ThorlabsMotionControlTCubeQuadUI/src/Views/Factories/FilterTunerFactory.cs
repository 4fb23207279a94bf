/*
 * Opens the notch filter tuner as a modal dialog over the window that holds a given control.
 * ShowTuner builds a FilterTunerViewModel for the device model and returns the dialog's result.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.TCube.QuadUI.Model;
using Thorlabs.MotionControl.TCube.QuadUI.ViewModels;
using Thorlabs.MotionControl.TCube.QuadUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.TCube.QuadUI.Views.Factories
{
    /// <summary>
    /// Opens the notch filter tuner, owned by the window holding the given control.
    /// </summary>
    public class FilterTunerFactory : IFilterTunerFactory
    {
        /// <summary>
        /// Only used to find the owning window when the dialog opens, not when the factory is
        /// built.
        /// </summary>
        private readonly UserControl _control;

        public FilterTunerFactory(UserControl control)
        {
            _control = control;
        }

        public bool ShowTuner(TCubeQuadModel device)
        {
            FilterTunerViewModel filterTunerViewModel = new FilterTunerViewModel(device);
            FilterTunerView fv = new FilterTunerView(Window.GetWindow(_control), filterTunerViewModel);
            // A null dialog result is reported as true.
            return fv.ShowDialog() ?? true;
        }
    }
}
