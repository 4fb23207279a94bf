using Thorlabs.MotionControl.KinesisSimulator.ViewModels;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;

namespace Thorlabs.MotionControl.KinesisSimulator.Views
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for CreateSimulationView.xaml
    /// </summary>
    public partial class CreateSimulationView : Window
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateSimulationView"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="createSimulationViewModel">The create simulation view model.</param>
        public CreateSimulationView(Window parent, CreateSimulationViewModel createSimulationViewModel)
        {
            // Designer path: markup only, with no position persistence or view model.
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
            { // nop
            }

            // Position is saved and restored under the type name, so every instance of this dialog
            // shares one saved position.
            Loaded += (sender, args) => this.LoadPosition(GetType().Name);
            Closing += (sender, args) => this.SavePosition(GetType().Name);

            DataContext = createSimulationViewModel;
            // Lets the view model close this dialog without holding a reference to the window.
            createSimulationViewModel.DialogCloseFactory = new DialogCloseFactory(this);
            // The owner is needed for CenterOwner placement in the markup.
            Owner = parent;
        }
        #endregion

        /// <summary>
        /// Handles the PreviewTextInput event of the UIElement control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.TextCompositionEventArgs"/> instance containing the event data.</param>
        private void UIElement_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // only allow numbers to be entered
            e.Handled = !e.Text.All(Char.IsNumber);
        }
    }
}
