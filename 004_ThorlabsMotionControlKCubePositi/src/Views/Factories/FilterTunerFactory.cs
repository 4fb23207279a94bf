/*
 * Opens the filter tuner as a modal dialog for a given device model. The dialog's parent window is
 * the window that holds the control passed to the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.Model;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.Views.Factories
{
    public class FilterTunerFactory : IFilterTunerFactory
    {
        private readonly UserControl _control;

        public FilterTunerFactory(UserControl control)
        {
            _control = control;
        }

        public bool ShowTuner(KCubePositionAlignerModel device)
        {
            FilterTunerViewModel filterTunerViewModel = new FilterTunerViewModel(device);
            FilterTunerView fv = new FilterTunerView(Window.GetWindow(_control), filterTunerViewModel);
            // A null dialog result counts as true, so only an explicit false reports that the
            // dialog was declined.
            return fv.ShowDialog() ?? true;
        }
    }
}
