/*
 * Opens a Windows Forms folder picker owned by a WPF window and returns the chosen path.
 */
using System.Windows;
using System.Windows.Forms;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories
{
    public class FolderBrowserFactory : IFolderBrowserFactory
    {
        private readonly Window _window;

        public FolderBrowserFactory(Window window)
        {
            _window = window;
        }

        public string GetFolder(string current, string description, bool createNew)
        {
            var folderBrowserDialog = new FolderBrowserDialog
            {
                SelectedPath = current,
                Description = description,
                ShowNewFolderButton = createNew
            };

            // Any result but OK, such as Cancel, returns current unchanged, so the caller gets the
            // old folder back instead of null.
            return folderBrowserDialog.ShowDialog(_window.GetIWin32Window()) == DialogResult.OK ? folderBrowserDialog.SelectedPath : current;
        }
    }
}
