/*
 * Builds the sequence run options dialog, owned by the parent window and bound to the given view
 * model. The view model gets a factory through which it can close this window.
 */
using System.Windows;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;

namespace Thorlabs.MotionControl.Kinesis.Views.Sequencer
{
    /// <summary>
    /// Interaction logic for SequenceRunOptionsView.xaml
    /// </summary>
    public partial class SequenceRunOptionsView
    {
        public SequenceRunOptionsView(Window parent, SequenceRunOptionsViewModel viewModel)
        {
            InitializeComponent();
            Owner = parent;
            DataContext = viewModel;
            viewModel.DialogCloseFactory = new DialogCloseFactory(this);
        }
    }
}
