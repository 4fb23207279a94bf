namespace Thorlabs.MotionControl.Tools.WPF.UI.DragDrop
{
    /// <summary>
    /// Implemented by items that can be dragged.
    /// </summary>
    public interface IDraggableItem
    {
        /// <summary>
        /// Name displayed during drag operation
        /// </summary>
        string Name { get; }
    }
}
