namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    /// <summary>
    /// Filters call back here after they change, so the displayed event log is rebuilt.
    /// </summary>
    public interface IEventLogDisplayFilterOwner
    {
        /// <summary>
        /// Rebuilds the CollectionViewSource.View in EventLogViewModel
        /// </summary>
        /// <returns>True of the ouput is restricted due to the filters, false otherwise</returns>
        bool RebuildOutput();
    }
}
