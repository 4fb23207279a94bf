namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces
{
    public interface IFolderBrowserFactory
    {
        /// <summary>
        /// Gets a path to a folder
        /// </summary>
        /// <returns>Emtpy or null if no folder was selected</returns>
        string GetFolder(string current, string description, bool createNew);
    }
}
