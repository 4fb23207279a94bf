/*
 * Opens the XML settings collection dialog from the generic motor UI, owned by the window given at
 * construction. Each call builds a new view model and view, so the dialog starts from fresh
 * view-model state every time.
 */
using System.Windows;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.XmlSettings;
using Thorlabs.MotionControl.GenericMotorUI.Views;
using Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Views.Factories
{
    public class ShowDeviceSettingsFactory :  IShowDeviceSettingsFactory
    {
        private readonly Window _window;


        public ShowDeviceSettingsFactory(Window window)
        {
            _window = window;
        }


        public void ShowDeviceSettings()
        {
            XmlSettingsCollectionViewModel settingsViewModel = new XmlSettingsCollectionViewModel();
            XmlSettingsCollectionView gsv = new XmlSettingsCollectionView(_window, settingsViewModel);
            // ShowDialog blocks the caller until the settings dialog closes.
            gsv.ShowDialog();
        }
    }
}
