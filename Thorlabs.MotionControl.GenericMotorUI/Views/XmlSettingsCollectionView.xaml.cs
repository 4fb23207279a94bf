/*
 * Binds the dialog for browsing default settings to its view model and makes the parent window its
 * owner, so it stays in front of that window.
 */
using System.Windows;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.XmlSettings;

namespace Thorlabs.MotionControl.GenericMotorUI.Views
{
    /// <summary>
    /// Dialog browsing the default settings file.
    /// </summary>
    public partial class XmlSettingsCollectionView
    {
        public XmlSettingsCollectionView(Window parent, XmlSettingsCollectionViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            Owner = parent;
        }
    }
}
