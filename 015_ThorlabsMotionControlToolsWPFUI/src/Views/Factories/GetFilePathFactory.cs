/*
 * Opens Windows Forms open and save file dialogs owned by a WPF window. Each returns the chosen
 * path, or null when the user does not confirm. Initial directory, filter and default extension
 * pass straight to the dialog, with the filter in the Forms form "Text files|*.txt".
 */
using System.Windows;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories
{
    public class GetFilePathFactory : IGetFilePathFactory
    {
        private readonly Window _window;

        public GetFilePathFactory(Window window)
        {
            _window = window;
        }

        public string OpenFilePath(string initialDirectory, string filter, string extension)
        {
            // The open dialog requires an existing folder and file, so only names of existing
            // files come back.
            var fileDialog = new System.Windows.Forms.OpenFileDialog
            {
                InitialDirectory = initialDirectory,
                Filter = filter,
                DefaultExt = extension,
                CheckPathExists = true,
                CheckFileExists = true
            };

            if (fileDialog.ShowDialog(_window.GetIWin32Window()) == System.Windows.Forms.DialogResult.OK)
            {
                return fileDialog.FileName;
            }

            return null;
        }

        public string SaveFilePath(string initialDirectory, string filter, string extension)
        {

            // The save dialog skips both existence checks, so a new file name, even in a folder
            // that does not exist yet, can be returned.
            var fileDialog = new System.Windows.Forms.SaveFileDialog
            {
                InitialDirectory = initialDirectory,
                Filter = filter,
                DefaultExt = extension,
                CheckPathExists = false,
                CheckFileExists = false
            };

            if (fileDialog.ShowDialog(_window.GetIWin32Window()) == System.Windows.Forms.DialogResult.OK)
            {
                return fileDialog.FileName;
            }

            return null;
        }
    }
}
