/*
 * Code-behind for the compact piezo view. The constructor loads the markup, then points the view
 * model's settings and device-info factories at this control, replacing any factories set earlier
 * by another view that shares the same view model.
 */
using Thorlabs.MotionControl.Benchtop.PiezoUI.ViewModels;
using Thorlabs.MotionControl.Benchtop.PiezoUI.Views.Factories;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;

namespace Thorlabs.MotionControl.Benchtop.PiezoUI.Views
{
   /// <summary>
   /// Interaction logic for BenchtopPiezoSmallView.xaml
   /// </summary>
   public partial class BenchtopPiezoSmallView
   {
      public BenchtopPiezoSmallView(DisplayViewModel viewModel) : base(viewModel)
      {
         InitializeComponent();

         viewModel.SettingsFactory = new SettingsFactory(this);
         viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
      }
   }
}
