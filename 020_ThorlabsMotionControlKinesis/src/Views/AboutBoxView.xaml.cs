/*
 * Builds the about box window over the given view model and makes the parent its owner, so WPF
 * keeps it tied to that window.
 */
using System.Windows;
using Thorlabs.MotionControl.Kinesis.ViewModels;

namespace Thorlabs.MotionControl.Kinesis.Views
{
    /// <summary>
    /// Interaction logic for AboutBoxView.xaml
    /// </summary>
    public partial class AboutBoxView
    {
        public AboutBoxView(Window parent, AboutBoxViewModel aboutBoxViewModel)
        {
            InitializeComponent();
            DataContext = aboutBoxViewModel;
            Owner = parent;
        }
    }
}
