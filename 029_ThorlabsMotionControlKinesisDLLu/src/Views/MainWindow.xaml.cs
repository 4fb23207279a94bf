/*
 * Code-behind for the main window: it binds the view model as DataContext, gives it a folder
 * browser factory tied to this window and registers itself as the closable owner. Initialize is
 * deferred until the content is rendered, after the constructor has set the factory that
 * Initialize may need. The drag handlers accept file drops on the source and destination text
 * boxes and write the first dropped path into the box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.Kinesis.DLLutility.ViewModels;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;

namespace Thorlabs.MotionControl.Kinesis.DLLutility.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IClosable
    {
        private MainWindowViewModel _viewModel;

        /// <summary>
        /// The factory and owner are set here, before Initialize or any command can run.
        /// </summary>
        public MainWindow(MainWindowViewModel viewModel)
        {
            InitializeComponent();

            DataContext = viewModel;
            _viewModel = viewModel;
            _viewModel.FolderBrowserFactory = new FolderBrowserFactory(GetWindow(this));
            _viewModel.Owner = this;
        }
        private void MainWindow_OnContentRendered(object sender, EventArgs e)
        {
            _viewModel.Initialize();
        }

        /// <summary>
        /// Only file drops show the copy cursor; other data is refused.
        /// </summary>
        private void _source_OnDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effects = DragDropEffects.Copy;
            else
                e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private void _destination_OnDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effects = DragDropEffects.Copy;
            else
                e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private void _source_OnDrop(object sender, DragEventArgs e)
        {
            // Only the first dropped path is used; the rest are ignored.
            var Data = (string[])e.Data.GetData(DataFormats.FileDrop);
            if (Data != null && Data.Length > 0)
            {
                _source.Text = Data[0];
            }
        }

        private void _destination_OnDrop(object sender, DragEventArgs e)
        {
            var Data = (string[])e.Data.GetData(DataFormats.FileDrop);
            if (Data != null && Data.Length > 0)
            {
                _destination.Text = Data[0];
            }
        }

        #region Allow dropping files on the text boxes

        /// <summary>
        /// Marking the preview event handled stops the text box's own drag handling, so file drops
        /// reach the OnDragOver and OnDrop handlers.
        /// </summary>
        private void _source_OnPreviewDragOver(object sender, DragEventArgs e)
        {
            e.Handled = true;
        }
        private void _destination_OnPreviewDragOver(object sender, DragEventArgs e)
        {
            e.Handled = true;
        }

        #endregion

        // Implement IClosable
        void IClosable.Close()
        {
            // Explicit interface implementation, letting the view model close the window through
            // IClosable.
            this.Close();
        }
    }
}
