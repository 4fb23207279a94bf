/*
 * Opens the controller settings dialog modally over the stored owner and returns true only when
 * the dialog result is true. The device manager view model behind it gets a close factory for this
 * view. It also gets a calibration factory whose owner is this view, so calibration dialogs open
 * over the settings dialog.
 */
using System.Windows;
using Thorlabs.MotionControl.Joystick.ViewModels;
using Thorlabs.MotionControl.Joystick.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;

namespace Thorlabs.MotionControl.Joystick.Views.Factories
{
    /// <summary>Shows the controller settings dialog over the owner window.</summary>
    public class ShowHidConfigurationFactory : IShowHidConfiguration
    {
        private readonly Window _owner;

        public ShowHidConfigurationFactory(Window owner)
        {
            _owner = owner;
        }

        public bool ShowHidConfiguration()
        {
            HidConfigurationView view = new HidConfigurationView { Owner = _owner };
            view.DataContext = new HidDeviceManagerViewModel
            {
                DialogCloseFactory = new DialogCloseFactory(view),
                ShowHidCalibrationFactory = new ShowHidCalibrationFactory(view)
            };
            return view.ShowDialog() == true;
        }
    }
}
