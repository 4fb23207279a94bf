using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;

namespace Thorlabs.MotionControl.KinesisSimulator.Views
{
    /// <summary>
    /// Interaction logic for AboutBoxView.xaml
    /// </summary>
    public partial class AboutBoxView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AboutBoxView"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="aboutBoxViewModel">The view model</param>
        public AboutBoxView(Window parent, AboutBoxViewModel aboutBoxViewModel)
        {
            // The designer gets only the markup, with no view model or owner.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                return;
            }

            try
            {
                // Markup load failures are swallowed, so the window may appear with missing
                // content.
                InitializeComponent();
            }
            catch
            {
                // nop
            }
            // The caller's view model must not be null, since the line after next dereferences it.
            DataContext = aboutBoxViewModel;
            // The owner is needed for CenterOwner placement in the markup.
            Owner = parent;
            (DataContext as AboutBoxViewModel).URLResource = TryFindResource("aboutProvider");
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // The resource is looked up again after load, since it may not resolve until the
            // window is in the visual tree.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            (DataContext as AboutBoxViewModel).URLResource = TryFindResource("aboutProvider");
        }

        /// <summary>
        /// Open the product page in a web browser
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Empty or missing links are left unhandled, with no process started.
            if (e.Uri != null && (!string.IsNullOrEmpty(e.Uri.OriginalString)))
            {
                // Opens the address with the shell's default handler for it.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
        }
    }
}
