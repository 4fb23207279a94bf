/*
 * Opens the options dialog modally over the window given at construction. It wires a new
 * OptionsViewModel for the config to an OptionsView.
 */
using System.Windows;
using Thorlabs.MotionControl.Kinesis.TestClient.Model;
using Thorlabs.MotionControl.Kinesis.TestClient.ViewModels;
using Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FactoryInterfaces;
namespace Thorlabs.MotionControl.Kinesis.TestClient.Views.Factories
{
        public class ShowSettingsFactory : IShowSettingsFactory
        {
            private readonly Window _window;

            public ShowSettingsFactory(Window window)
            {
                _window = window;
            }

            public bool ShowSettings(AppConfig config)
            {
                var vm = new OptionsViewModel(config);
                var view = new OptionsView(_window, vm);
                // A null dialog result counts as false, so callers always get a plain bool.
                return view.ShowDialog() ?? false;
            }
        }
    }
