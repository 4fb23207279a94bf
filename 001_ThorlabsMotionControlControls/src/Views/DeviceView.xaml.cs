using System;
using System.Windows;
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Controls.Views
{
    /// <summary>
    /// Interaction logic for DeviceView.xaml
    /// This is used for a genric user control to host the specific implementations for settings and status in each large and small view mode
    /// </summary>
    public partial class DeviceView : UserControl
    {
        /// <summary>
        /// Builds the frame, title row and info button declared in the XAML. The hosting Windows
        /// Forms control sets DataContext after this constructor returns.
        /// </summary>
        public DeviceView()
        {
            try
            {
                this.InitializeComponent();
                var designMode = System.ComponentModel.DesignerProperties.GetIsInDesignMode(this);
            }
            catch(Exception)
            {
                throw;
            }
        }


    }
}
