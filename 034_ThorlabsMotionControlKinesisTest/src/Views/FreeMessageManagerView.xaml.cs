/*
 * Code-behind for a message list view. Double-clicking an item passes the item's text to
 * LoadMessage on the FreeMessageManagerViewModel set as DataContext.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Input;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Views
{
    /// <summary>
    /// Interaction logic for FreeMessageManagerView.xaml
    /// </summary>
    public partial class FreeMessageManagerView
    {
        public FreeMessageManagerView()
        {
            InitializeComponent();
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        protected void HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Does nothing if the DataContext is another type or null. The sender must be a
            // ListViewItem whose Content is a string, otherwise the casts throw
            // InvalidCastException.
            var viewModel = this.DataContext as ViewModels.FreeFormMessages.FreeMessageManagerViewModel;
            if (viewModel != null)
            {
                var item = (string)((ListViewItem)sender).Content;
                viewModel.LoadMessage(item);
            }
        }
    }
}
