/*
 * Code-behind for the extended event log display, whose filter menu sets the device filter option
 * from the clicked menu item.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;

namespace Thorlabs.MotionControl.DeviceManagerUI.Views
{
    /// <summary>
    /// Interaction logic for ThorlabsExtendedEventLogDisplayView.xaml
    /// </summary>
    public partial class ThorlabsExtendedEventLogDisplayView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ThorlabsExtendedEventLogDisplayView"/> class.
        /// </summary>
        public ThorlabsExtendedEventLogDisplayView()
        {
            InitializeComponent();
        }

        #region event handlers

        /// <summary>
        /// The clicked menu item's string Tag becomes the FilterOption. This happens only when
        /// DataContext is an ExtendedEventLogDisplayViewModel whose FilterViewModel is a device
        /// filter item; otherwise no filter changes.
        /// </summary>
        private void MenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is ExtendedEventLogDisplayViewModel context)
            {
                if (sender is MenuItem item)
                {
                    var tag = item.Tag as string;
                    if (tag != null)
                    {
                        if (context.FilterViewModel is EventLogDisplayFilterItemDevice filterItem)
                        {
                            var str = tag;
                            filterItem.FilterOption = str;
                        }
                    }
                }
            }
            // _filterOptions is closed after every click, even when the DataContext, sender or Tag
            // did not match.
            _filterOptions.IsOpen = false;
        }
        #endregion
    }
}
