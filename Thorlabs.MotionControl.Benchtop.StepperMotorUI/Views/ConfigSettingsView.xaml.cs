using System.Windows.Controls;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorUI.Views
{
    /// <summary>
    /// The pages of the settings dialog's config view model.
    /// </summary>
    public partial class ConfigSettingsView : UserControl
    {
        public ConfigSettingsView()
        {
            InitializeComponent();
        }
    }
}
