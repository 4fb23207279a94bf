/*
 * Entry points that connect benchtop piezo hardware to the device manager UI. The two Create
 * methods build a model for one channel, wrap it in a DisplayViewModel of the requested size,
 * initialize it with the startup settings mode and pass it to the matching view. RegisterDevice
 * and UnregisterDevice pair core device registration with per-serial UI registration and return
 * the serial list.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Benchtop.PiezoCLI;
using Thorlabs.MotionControl.Benchtop.PiezoUI.Model;
using Thorlabs.MotionControl.Benchtop.PiezoUI.ViewModels;
using Thorlabs.MotionControl.Benchtop.PiezoUI.Views;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;

namespace Thorlabs.MotionControl.Benchtop.PiezoUI
{
   public class BenchtopPiezoUI
   {
      public static BenchtopPiezoSmallView CreateSmallView(BenchtopPiezo piezo, short channel,
         DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings)
      {
         var viewModel = new DisplayViewModel(new BenchtopPiezoModel(piezo, channel), DisplayTypeEnum.Small, channel);
         // Initialize runs before the view is constructed, so the view's constructor receives a
         // view model already set up with the chosen settings mode.
         viewModel.Initialize(startupSettingsMode);
         return new BenchtopPiezoSmallView(viewModel);
      }

      public static BenchtopPiezoView CreateLargeView(BenchtopPiezo piezo, short channel,
         DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode = DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings)
      {
         var viewModel = new DisplayViewModel(new BenchtopPiezoModel(piezo, channel), DisplayTypeEnum.Large, channel);
         viewModel.Initialize(startupSettingsMode);
         return new BenchtopPiezoView(viewModel);
      }

      public static List<int> RegisterDevice()
      {
         var serials = BenchtopPiezo.RegisterDevice();

         foreach (var serial in serials)
         {
            // Each serial returned by the core registration gets its own UIFactory, which the
            // device manager then uses to build models and views for that serial.
            DeviceManager.RegisterUI(serial, new UIFactory(), DeviceManager.DeviceCatagory.Piezo);
            DeviceManager.RegisterImage(serial, DisplayViewModel.GetImage(false, serial));
         }
         return serials;
      }

      public static List<int> UnregisterDevice()
      {
         var serials = BenchtopPiezo.SupportedDevices();

         foreach (var serial in serials)
         {
            DeviceManager.UnregisterUI(serial);
         }
         // Core unregistration happens only after the UI registration of every supported serial
         // has been removed.
         BenchtopPiezo.UnregisterDevice();
         return serials;
      }
   }
}
