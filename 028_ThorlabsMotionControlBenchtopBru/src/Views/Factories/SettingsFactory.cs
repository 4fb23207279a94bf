/*
 * Opens the settings dialogs for the WPF control passed to the constructor, and parents each
 * dialog to the window that contains that control. ShowSettings opens single-channel settings.
 * ShowMultiSettings opens settings for every channel of a registered multichannel device.
 * SelectActuator first tries automatic selection and opens a selection dialog only when that does
 * not settle the choice. Before a dialog is shown, its tuner parent and, for multichannel, its
 * close factory are set up. A null dialog result is treated as true throughout.
 */
using System.Windows;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model.MultiChannel;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels.MultiChannel;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;
using Thorlabs.MotionControl.GenericMotorUI.Views;
using ActuatorSettingsFactoryFactory = Thorlabs.MotionControl.GenericMotorUI.Views.Factories.ActuatorSettingsFactoryFactory;
using SelectActuatorSettingsView = Thorlabs.MotionControl.GenericMotorUI.Views.SelectActuatorSettingsView;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Views.Factories
{
    /// <summary>
    /// Factory to instantiate <see cref="MotorSettingsView"/> with a new <see cref="SettingsViewModel"/> instance.
    /// Also used to instantiate <see cref="SelectActuatorSettingsView"/> with a new <see cref="SelectDeviceActuatorViewModel"/> instance.
    /// Used as a factory method in the wpf library to avoid a dependency on a specific device type. 
    /// </summary>
    public class SettingsFactory : ISettingsFactory
    {
        private readonly System.Windows.Controls.UserControl _control;

        public SettingsFactory(System.Windows.Controls.UserControl control)
        {
            _control = control;
        }

        public bool ShowSettings(IMotorMoveSettings motorMoveSettings, 
            IIndexedPIDTunerContent tunerContent, 
            IResetStageToDefaultsHandler resetStageToDefaultsHandler,
            out bool persist)
        {
            // The display view model is null because the dialog gets its own window, and the
            // BBD303 variant flag is passed as false.
            var viewModel = new SettingsViewModel(motorMoveSettings, tunerContent, resetStageToDefaultsHandler, null, false); //no device display for view in its own window
            var settingsView = new MotorSettingsView(Window.GetWindow(_control), viewModel,
                new ActuatorSettingsFactoryFactory(), new ConfigSettingsView(), new ConfigSettingsView());

            // This gives the position loop tuner the dialog as its parent window. The view is
            // created first so it can be passed in here.
            viewModel.ConfigSettingsViewModel.SetParent(settingsView);

            // A dialog closed without a DialogResult (null) counts as accepted. The persist flag
            // is read from the view model after the dialog closes.
            var startDialogResult = settingsView.ShowDialog() ?? true;
            persist = viewModel.PersistSettings;
            return startDialogResult;
        }

        public MultiChannelSettingsModel ShowMultiSettings(IIndexedPIDTunerContent tunerContent, int selectedChannelNo)
        {
            // tunerContent must be a BenchtopBrushlessMotorModel whose DeviceInfo is a DeviceInfo.
            // Its serial number is cast to int and used as the key for the multichannel lookup.
            var serialNumber = (int) ((DeviceInfo) ((tunerContent as BenchtopBrushlessMotorModel).DeviceInfo)).SerialNumber;
            // The result is null if no multichannel device is registered under this serial number.
            // The code below dereferences settings, so such a device must exist.
            var settings = GetMultiChannelModel(serialNumber);
            //model for configuration display
            var viewModel = new MultiSettingsViewModel(settings, selectedChannelNo, serialNumber, Window.GetWindow(_control));
            var settingsView = new MultiSettingsView(Window.GetWindow(_control), viewModel,
                new ActuatorSettingsFactoryFactory(), new ConfigSettingsView(), new ConfigSettingsView());

            // One close factory is shared by the motherboard and by every channel's settings view
            // model.
            var pageCloseFactory = new SettingsPageCloseFactory(viewModel);
            settings.Motherboard.DialogCloseFactory = pageCloseFactory;
            foreach (var channel in settings.Channels)
            {
                channel.SettingsViewModel.ConfigSettingsViewModel.SetParent(settingsView);
                channel.SettingsViewModel.DialogCloseFactory = pageCloseFactory;
            }

            var startDialogResult = settingsView.ShowDialog() ?? true;
            
            // The settings model is returned whatever the dialog result is.
            return settings;
        }

        public bool SelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo, bool autoSelect)
        {
            var selectActuatorViewModel = AutoSelectActuator(settings, connectedActuator, device, serialNo, autoSelect);
            // A null view model means auto-selection succeeded, so true is returned without
            // showing a dialog.
            return selectActuatorViewModel == null || UserSelectActuator(selectActuatorViewModel, Window.GetWindow(_control));
        }

        public SelectDeviceActuatorViewModel AutoSelectActuator(DeviceConfiguration settings, string connectedActuator, string device, string serialNo, bool autoSelect)
        {
            // The trailing 0 and the null passed to Initialize are given as they stand.
            var selectActuatorViewModel = new SelectDeviceActuatorViewModel(settings, device, serialNo, connectedActuator, 0);
            selectActuatorViewModel.Initialize(null);

            // Null is returned only when autoSelect is true and AutoSelectBasedOn matches the
            // connected actuator. Otherwise the prepared view model is returned for the user to
            // choose.
            if (autoSelect && selectActuatorViewModel.AutoSelectBasedOn(connectedActuator))
            {
                return null;
            }

            return selectActuatorViewModel;
        }

        public bool UserSelectActuator(SelectDeviceActuatorViewModel selectActuatorViewModel, Window parent)
        {
            // A null view model means nothing is left to choose, so the call reports success.
            if (selectActuatorViewModel == null)
            {
                return true;
            }

            var settingsView = new SelectActuatorSettingsView(parent, selectActuatorViewModel);
            return settingsView.ShowDialog() ?? true;
        }

        internal MultiChannelSettingsModel GetMultiChannelModel(int serialNumber)
        {
            MultiChannelSettingsModel result = null;
            // The device is looked up in the shared MultChannelDeviceViewModelManager instance by
            // serial number, and its view model is wrapped in a new settings model.
            if (MultChannelDeviceViewModelManager.Instance.MultiChannelDeviceExists(serialNumber))
            {
                var vm = MultChannelDeviceViewModelManager.Instance.GetMultChannelViewModel(serialNumber);
                result = new MultiChannelSettingsModel(vm);
            }

            return result;
        }
    }
}
