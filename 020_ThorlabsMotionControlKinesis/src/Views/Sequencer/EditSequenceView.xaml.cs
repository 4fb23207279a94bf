/*
 * Builds the sequence edit dialog, owned by the parent window and bound to the view model. The
 * view model gets two factories built over this window: one closes the dialog and one starts a
 * run.
 */
using System.Windows;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;

namespace Thorlabs.MotionControl.Kinesis.Views.Sequencer
{
    /// <summary>
    /// Interaction logic for EditSequenceView.xaml
    /// </summary>
    public partial class EditSequenceView
    {
        public EditSequenceView(Window parent, SequencerEditViewModel viewModel)
        {
            InitializeComponent();
            Owner = parent;
            DataContext = viewModel;
            viewModel.DialogCloseFactory = new DialogCloseFactory(this);
            viewModel.StartRunfactory = new Factories.EditSequenceFactory(this);
        }
    }
}
