/*
 * Code-behind for an owned settings-selection dialog whose title bar has no system menu or close
 * button. The constructor gives the SelectDeviceSettingsBaseViewModel two factories built around
 * this window, one for device settings and one for closing the dialog, then binds it as
 * DataContext. Once the window has loaded, its Win32 style is rewritten through user32 to drop the
 * system menu.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;

namespace Thorlabs.MotionControl.DeviceManagerUI.Views
{
    /// <summary>
    /// Interaction logic for SelectDeviceSettingsView.xaml
    /// </summary>
    public partial class SelectDeviceSettingsView
    {
        private readonly SelectDeviceSettingsBaseViewModel _viewModel;

        #region Remove Close Button

        private const int GWL_STYLE = -16; //Window Style 
        private const int WS_SYSMENU = 0x00080000; //Window Style (Hide STSTEMMENU/TitleBar/Close Button)

        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        #endregion

        public SelectDeviceSettingsView(Window parent, SelectDeviceSettingsBaseViewModel viewModel)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                return;
            }
            
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            { }

            // Both factories are assigned before DataContext, so they are in place when the
            // bindings attach.
            viewModel.DeviceSettingsFactory = new DeviceSettingsFactory(this);

            _viewModel = viewModel;
            _viewModel.DialogCloseFactory = new DialogCloseFactory(this);
            DataContext = viewModel;
            Owner = parent;

            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The native handle is read on Loaded, when the window already has one. The current
            // style is fetched and only the WS_SYSMENU bit is cleared with & ~, so every other
            // style bit stays as it was.
            var hwnd = new WindowInteropHelper(this).Handle;
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }
    }
}
