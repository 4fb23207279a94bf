/*
 * Connects the sequence view's data grid to the sequence view model. A double-click on the grid
 * runs the view model's goto command, and when the grid's data context changes, a handler is
 * installed that the view model can call to scroll an element into view and give its row keyboard
 * focus.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer;

namespace Thorlabs.MotionControl.Kinesis.Views.Sequencer
{
    /// <summary>
    /// Interaction logic for SequenceView.xaml
    /// </summary>
    public partial class SequenceView : UserControl
    {
        public SequenceView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void DataGrid_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
            SequenceHeaderViewModel vm = DataContext as SequenceHeaderViewModel;

            if (vm != null)
            {
                vm.SequenceViewModel.ClickGotoEventCommand.Execute(null);
            }
        }

        private void DataGridOnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SequenceHeaderViewModel vm = DataContext as SequenceHeaderViewModel;
            if (vm != null)
            {
                // This is an assignment, not an added subscription, so each change of data context
                // replaces any earlier handler.
                vm.SequenceViewModel.UpdateSelectedItemHandler = (sequenceElement) =>
                {
                    if (sequenceElement != null)
                    {
                        // Layout is updated first so the grid has current rows before scrolling.
                        // ContainerFromItem returns null for a row that has not been generated,
                        // and the check below allows for that.
                        _dataGrid.UpdateLayout();
                        _dataGrid.ScrollIntoView(sequenceElement);
                        _dataGrid.Focus();
                        DataGridRow dataGridRow = (DataGridRow)_dataGrid.ItemContainerGenerator.ContainerFromItem(sequenceElement);
                        if (dataGridRow != null)
                        {
                            dataGridRow.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                            System.Windows.Input.Keyboard.Focus(dataGridRow);
                        }
                    }
                };
            }
        }
    }
}
