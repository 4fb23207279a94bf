/*
 * Modal window that displays a history view model and remembers its screen position. At design
 * time only the layout loads. At run time, errors from loading the layout are ignored, and the
 * handlers, data context and owner are still set.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.Kinesis.TestClient.ViewModels;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Views
{
    /// <summary>
    /// Interaction logic for HistoryView.xaml
    /// </summary>
    public partial class HistoryView : Window
    {
        public HistoryView(Window parent, HistoryViewModel historyViewModel)
        {
            // In the designer the constructor stops here, so no handlers, data context or owner
            // are set.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                return;
            }

            // ReSharper disable once EmptyGeneralCatchClause
            try
            {
                // Exceptions from InitializeComponent are caught and discarded, so the rest of the
                // constructor still runs.
                InitializeComponent();
            }
            catch (Exception)
            {
            }

            Loaded += (sender, args) =>
            {
                // The position is stored under the runtime type name, so every history window
                // shares one saved position.
                this.LoadPosition(GetType().Name);
            };

            Closing += (sender, args) =>
            {
                this.SavePosition(GetType().Name);
            };

            DataContext = historyViewModel;
            Owner = parent;
        }
    }
}
