using System.Windows.Controls;

namespace Thorlabs.MotionControl.Benchtop.PiezoUI.Views
{
   /// <summary>
   /// Interaction logic for ConfigSettingsView.xaml
   /// </summary>
   public partial class ConfigSettingsView : UserControl
   {
      /// <summary>
      /// Used by the settings dialog for both of its configuration panels.
      /// </summary>
      public ConfigSettingsView()
      {
         InitializeComponent();
      }
   }
}
