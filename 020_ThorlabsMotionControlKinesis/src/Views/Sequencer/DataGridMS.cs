/*
 * Extends DataGrid so its multiple selection can be bound. On every selection change the grid's
 * SelectedItems list is written into the SelectedItemsList dependency property, which stays null
 * until the first change.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Kinesis.Views.Sequencer
{
    public class DataGridMS : DataGrid
    {
        public DataGridMS()
        {
            SelectionChanged += CustomDataGrid_SelectionChanged;
        }

        private void CustomDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedItemsList = SelectedItems;
        }

        public static readonly DependencyProperty SelectedItemsListProperty =
            DependencyProperty.Register("SelectedItemsList", typeof (IList), typeof (DataGridMS),
                new PropertyMetadata(null));

        public IList SelectedItemsList
        {
            get { return (IList) GetValue(SelectedItemsListProperty); }
            set { SetValue(SelectedItemsListProperty, value); }
        }
    }
}
