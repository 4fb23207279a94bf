/*
 * Opens an axis calibration dialog modally and reports whether it was accepted. It builds the view
 * over the stored owner and gives it a calibration view model whose close factory is bound to that
 * view. The model's Connect and Disconnect calls wrap the modal loop.
 */
using System.Windows;
using Thorlabs.MotionControl.Joystick.Model.HidInput;
using Thorlabs.MotionControl.Joystick.ViewModels;
using Thorlabs.MotionControl.Joystick.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;

namespace Thorlabs.MotionControl.Joystick.Views.Factories
{
    /// <summary>Shows the calibration dialog of one analog axis over the owner window.</summary>
    internal class ShowHidCalibrationFactory : IShowHidCalibration
    {
        private readonly Window _owner;

        public ShowHidCalibrationFactory(Window owner)
        {
            _owner = owner;
        }

        public bool ShowHidCalibration(string controller, HidAnalog value)
        {
            HidCalibrationView view = new HidCalibrationView { Owner = _owner };
            var viewModel = new HidCalibrationViewModel(controller, value) { DialogCloseFactory = new DialogCloseFactory(view) };
            view.DataContext = viewModel;
            viewModel.Connect();
            // ShowDialog blocks until the dialog closes; a false result and a null result both
            // give false. Disconnect runs after the dialog closes, whatever the result.
            var result = view.ShowDialog() == true;
            viewModel.Disconnect();
            return result;
        }
    }
}
