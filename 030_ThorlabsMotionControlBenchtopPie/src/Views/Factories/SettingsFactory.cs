/*
 * Shows the piezo settings dialog and the actuator selection dialog, each parented to the window
 * that holds the control passed to the constructor. SelectActuator first tries automatic selection
 * by device name and opens the selection dialog only when that fails.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.Benchtop.PiezoUI.ViewModels;
using Thorlabs.MotionControl.Benchtop.PiezoUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;

namespace Thorlabs.MotionControl.Benchtop.PiezoUI.Views.Factories
{
   public class SettingsFactory: ISettingsFactory
   {
      private readonly UserControl _control;

      public SettingsFactory(UserControl control)
      {
         _control = control;
      }

      public bool ShowSettings(PiezoConfiguration settings, PiezoSettingsOptions options, out bool persist)
      {
         var vm = new SettingsViewModel(settings, options);
         var view = new SettingsView(Window.GetWindow(_control), vm,  new DeviceSettingsFactoryFactory(), new ConfigSettingsView(), new ConfigSettingsView());
         // A null dialog result counts as accepted. PersistSettings is read from the view model
         // only after the dialog has closed.
         var result = view.ShowDialog() ?? true;
         persist = vm.PersistSettings;
         return result;
      }

      public bool SelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo)
      {
         var vm = AutoSelectActuator(settings, deviceName, device, serialNo);
         return vm == null || UserSelectActuator(vm, Window.GetWindow(_control));
      }

      public SelectDeviceSettingsViewModel AutoSelectActuator(DeviceConfiguration settings, string deviceName, string device, string serialNo)
      {
         var vm = new SelectDeviceSettingsViewModel(settings, deviceName, device, serialNo);
         // Returning null signals that automatic selection succeeded and no dialog is needed; a
         // non-null view model means the user must choose.
         return vm.AutoSelectBasedOn(deviceName) ? null : vm;
      }

      public bool UserSelectActuator(SelectDeviceSettingsViewModel selectActuatorViewModel, Window parent)
      {
         // A null view model means nothing is left to choose, and this counts as success.
         if (selectActuatorViewModel == null)
            return true;
         var view = new SelectDeviceSettingsView(parent, selectActuatorViewModel);
         return view.ShowDialog() ?? true;
      }
   }
}
