/*
 * Adapter the device manager uses to build benchtop piezo models, view models and views, either
 * from a GenericDevice or from an existing view model. The device-based methods each create a
 * fresh BenchtopPiezoModel from the device's core device and channel, so these calls never share
 * models. The view-model-based overloads instead reuse the given DisplayViewModel and only switch
 * its DisplayType before wrapping it in a view.
 */
using Thorlabs.MotionControl.Benchtop.PiezoCLI;
using Thorlabs.MotionControl.Benchtop.PiezoUI.Model;
using Thorlabs.MotionControl.Benchtop.PiezoUI.ViewModels;
using Thorlabs.MotionControl.Benchtop.PiezoUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;

namespace Thorlabs.MotionControl.Benchtop.PiezoUI
{
   using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;
   public class UIFactory: IUIFactory
   {
      public GenericDeviceModel CreateModel(GenericDevice device)
      {
         // The as cast yields null rather than throwing when CoreDevice is not a BenchtopPiezo,
         // and the model is then constructed with that null.
         return new BenchtopPiezoModel(device.CoreDevice as BenchtopPiezo, device.Channel);  
      }

      public IDeviceViewModel CreateViewModel(DisplayTypeEnum viewType, GenericDevice device)
      {
         var model = new BenchtopPiezoModel(device.CoreDevice as BenchtopPiezo, device.Channel);  
         return new DisplayViewModel(model, viewType, device.Channel);
      }

      public DeviceUserControl CreateView(DisplayTypeEnum viewType, GenericDevice device = null)
      {
         // Any value other than Large, including Small, produces the small view.
         return viewType == DisplayTypeEnum.Large ? CreateLargeView(device) : CreateSmallView(device);
      }

      public DeviceUserControl CreateLargeView(GenericDevice device)
      {
         var model = new BenchtopPiezoModel(device.CoreDevice as BenchtopPiezo, device.Channel);
         var viewModel = new DisplayViewModel(model, DisplayTypeEnum.Large,  device.Channel);
         return new BenchtopPiezoView(viewModel);
      }

      public DeviceUserControl CreateSmallView(GenericDevice device)
      {
         var model = new BenchtopPiezoModel(device.CoreDevice as BenchtopPiezo, device.Channel);
         var viewModel = new DisplayViewModel(model, DisplayTypeEnum.Small, device.Channel);
         return new BenchtopPiezoSmallView(viewModel);
      }

      public DeviceUserControl CreateView(DisplayTypeEnum viewType, IDeviceViewModel deviceViewModel)
      {
         return viewType == DisplayTypeEnum.Large ? CreateLargeView(deviceViewModel) : CreateSmallView(deviceViewModel);
      }

      public DeviceUserControl CreateLargeView(IDeviceViewModel deviceViewModel)
      {
         // A view model of any other type is rejected by returning null instead of throwing, so
         // callers must check the result.
         if (!(deviceViewModel is DisplayViewModel viewModel))
         {
            return null;
         }
         // DisplayType is changed on the passed-in instance itself, so a view model shared by
         // several views ends up with the size of whichever view was built last.
         viewModel.DisplayType = DisplayTypeEnum.Large;
         return new BenchtopPiezoView(viewModel);
      }

      public DeviceUserControl CreateSmallView(IDeviceViewModel deviceViewModel)
      {
         if (!(deviceViewModel is DisplayViewModel viewModel))
         {
            return null;
         }
         viewModel.DisplayType = DisplayTypeEnum.Small;
         return new BenchtopPiezoSmallView(viewModel);
      }
   }
}
