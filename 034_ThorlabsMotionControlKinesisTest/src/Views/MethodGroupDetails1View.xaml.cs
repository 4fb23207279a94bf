/*
 * Its constructor loads the control's XAML-defined content through InitializeComponent; the class
 * contains no other logic.
 */
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Views
{
    /// <summary>
    /// Interaction logic for MethodGroupDetails1View.xaml
    /// </summary>
    public partial class MethodGroupDetails1View : UserControl
    {
        public MethodGroupDetails1View()
        {
            InitializeComponent();
        }
    }
}
