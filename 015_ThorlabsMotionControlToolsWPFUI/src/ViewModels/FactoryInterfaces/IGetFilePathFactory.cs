/*
 * Contract returning a file path to open or save, given an initial directory, a filter and an
 * extension.
 */
namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces
{
    public interface IGetFilePathFactory
    {
        string OpenFilePath(string initialDirectory, string filter, string extension);

        string SaveFilePath(string initialDirectory, string filter, string extension);
    }
}
