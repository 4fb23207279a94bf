namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels
{
    using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels.Graphics;


    /// <summary>
    /// Declares properties and methods for DisplayViewModel.
    /// </summary>
    public interface IDisplayViewModel
    {
        /// <summary>
        /// Gets the position graphic.
        /// </summary>
        PositionGraphicViewModel PositionGraphic { get; }
    }
}
