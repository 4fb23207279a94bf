/*
 * Three small factories each keep the window given to their constructor. When asked, each builds a
 * view model, wraps it in a dialog view with that window as parent, and shows it modally with
 * ShowDialog, which blocks until the dialog closes. The about and history factories ignore how the
 * dialog ended, while the settings factory turns the outcome into a bool for its caller.
 */
using Thorlabs.MotionControl.DeviceManagerUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.Kinesis.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;


namespace Thorlabs.MotionControl.Kinesis.Views.Factories
{

    public class AboutBoxFactory : IAboutBoxFactory
    {
        private readonly System.Windows.Window _window;

        public AboutBoxFactory(System.Windows.Window window)
         {
            _window = window;
        }

        public void ShowAboutBox()
        {
            var viewModel = new Kinesis.ViewModels.AboutBoxViewModel();

            var viewAwindow = new AboutBoxView(_window, viewModel);
           
            viewAwindow.ShowDialog();
        }
    }

    public class ShowSettingsFactory : IShowSettingsFactory
    {
        private readonly System.Windows.Window _window;

        public ShowSettingsFactory(System.Windows.Window window)
            {
            _window = window;
          }

        public bool ShowSettings(Model.AppConfig config,Model.OptionsModel options)
        {
            var settingsViewModel = new ViewModels.OptionsViewModel(config,options);

            var settingsWindow = new OptionsView(_window, settingsViewModel);

            var result = settingsWindow.ShowDialog();

            // ShowDialog returns a nullable bool. A dialog closed without its DialogResult being
            // set gives null, which is reported here as false, the same as a cancel.
            return result.GetValueOrDefault(false);
        }
    }

    #region LegacyActions
    public class ShowHistoryFactory : IShowHistoryFactory
    {
        private readonly System.Windows.Window _window;

        public ShowHistoryFactory(System.Windows.Window window)
        {
            _window = window;
        }

        public void ShowHistory(string historyText)
        {
            var viewModel = new ViewModels.HistoryViewModel(historyText);

            var viewAwindow = new HistoryView(_window, viewModel);

            viewAwindow.ShowDialog();
        }

    }
    #endregion


}
