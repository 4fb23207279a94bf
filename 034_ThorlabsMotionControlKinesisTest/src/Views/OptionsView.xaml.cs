/*
 * Code-behind for the options window. It sets the view model as the data context and gives it a
 * DialogCloseFactory for this window, so its OK and Cancel commands can close it.
 */
using System.Windows;
using Thorlabs.MotionControl.Kinesis.TestClient.ViewModels;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Views
{
    public partial class OptionsView : Window
    {
        private OptionsViewModel _viewModel;

        public OptionsView(Window parent, OptionsViewModel viewModel)
        {
            // In the designer, only the markup is loaded, and owner and view-model setup are
            // skipped.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                return;
            }
            InitializeComponent();
            // Makes the parent window the dialog's owner.
            this.Owner = parent;
            DataContext = viewModel;
            viewModel.DialogCloseFactory = new DialogCloseFactory(this);
            _viewModel = viewModel;
        }
    }
}
