/*
 * Window that shows a CommonEventLogDisplayViewModel, hands it a close factory bound to this
 * window, and forwards hyperlink clicks to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Views
{
    public partial class CommonEventLogDisplayView : Window
    {
        public CommonEventLogDisplayView(CommonEventLogDisplayViewModel viewModel)
        {
            // Set before the data context, so the OK command can close this window from its first
            // binding.
            viewModel.DialogCloseFactory = new DialogCloseFactory(this);
            InitializeComponent();
            DataContext = viewModel;
        }

        private void HyperlinkClick(object sender, RoutedEventArgs e)
        {
            // Clicks from any other sender or data context type are ignored.
            var viewModel = DataContext as CommonEventLogDisplayViewModel;
            var link = sender as Hyperlink;
            if (viewModel != null && link != null)
            {
                viewModel.HyperlinkClick(link.CommandParameter as string);
            }
        }
    }
}
