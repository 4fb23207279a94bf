/*
 * Code-behind for an owned dialog that shows device information from a DeviceInfoViewModel and
 * opens hyperlinks found in its content. The constructor builds the visual tree, restores the
 * window position on load and saves it on close, and binds the view model as DataContext.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI.Views
{
    /// <summary>
    /// Interaction logic for DeviceInfoView.xaml
    /// </summary>
    public partial class DeviceInfoView
    {
        private readonly DeviceInfoViewModel _viewModel;

        public DeviceInfoView(Window parent, DeviceInfoViewModel viewModel)
        {
            // In the designer only the visual tree is built; no view model, owner or position
            // handlers are attached.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                return;
            }
            
            // Any exception from InitializeComponent is discarded, so the handlers and the
            // DataContext below are still set up.
            try
            {
                InitializeComponent();
            }
            catch (System.Exception)
            { }

            Loaded += (sender, args) => { this.LoadPosition(GetType().Name); };

            Closing += (sender, args) => { this.SavePosition(GetType().Name); };

            _viewModel = viewModel;
            DataContext = viewModel;
            Owner = parent;
        }

        #region UI hyperlinks
        /// <summary>
        /// Starts a process for the link's absolute URI and marks the event handled so no further
        /// handler processes it.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
        #endregion
    }
}
