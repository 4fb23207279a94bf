/*
 * Code-behind for the feedback settings view; it only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Thorlabs.MotionControl.TCube.TECUI.Views
{
    /// <summary>
    /// Interaction logic for FeedbackSettingsView.xaml
    /// </summary>
    public partial class FeedbackSettingsView : UserControl
    {
        public FeedbackSettingsView()
        {
            InitializeComponent();
        }
    }
}
