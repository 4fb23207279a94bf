using System.Windows;
using Thorlabs.MotionControl.Kinesis.TestClient.ViewModels;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Views
{
    public partial class AboutBoxView
    {
        public AboutBoxView(Window parent, AboutBoxViewModel aboutBoxViewModel)
        {
            InitializeComponent();
            DataContext = aboutBoxViewModel;
            // An owned window stays above its owner and closes when the owner closes.
            Owner = parent;
        }
    }
}
