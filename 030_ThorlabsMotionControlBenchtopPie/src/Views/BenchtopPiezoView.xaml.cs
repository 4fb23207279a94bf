/*
 * Code-behind for the full-size piezo view. It binds the nested jog and target controls and moves
 * keyboard focus into them when their drop-downs open.
 */
using System.ComponentModel;
using System.Windows;
using Thorlabs.MotionControl.Benchtop.PiezoUI.ViewModels;
using Thorlabs.MotionControl.Benchtop.PiezoUI.Views.Factories;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Benchtop.PiezoUI.Views
{
   /// <summary>
   /// Interaction logic for BenchtopPiezoView.xaml
   /// </summary>
   public partial class BenchtopPiezoView
   {
      private readonly DisplayViewModel _viewModel;

      public BenchtopPiezoView(DisplayViewModel viewModel): base(viewModel)
      {
         InitializeComponent();

         // In the designer the constructor stops once the markup is loaded, so _viewModel stays
         // unset and no factories or data contexts are assigned.
         if (DesignerProperties.GetIsInDesignMode(this))
            return;

         _viewModel = viewModel;
         viewModel.SettingsFactory = new SettingsFactory(this);
         viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);

         // The jog panel binds to the JogParameters sub-object, while the target panel binds to
         // the whole view model.
         this.jogParams1.DataContext = viewModel.JogParameters;
         this.targetControlView.DataContext = viewModel;
      }

      private void Target_DropDownButton_Opened(object sender, RoutedEventArgs e)
      {
         FocusHelper.Focus(this.targetControlView.FocusElement());
      }

      private void Jog_DropDownButton_Opened(object sender, RoutedEventArgs e)
      {
         FocusHelper.Focus(this.jogParams1.FocusElement());

      }
   }
}
