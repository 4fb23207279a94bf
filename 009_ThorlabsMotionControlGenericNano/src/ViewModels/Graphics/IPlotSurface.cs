namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels.Graphics
{
    using System.Windows;

    using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels.Graphics;

    /// <summary>
    /// A declaration of methods for a plot surface.
    /// </summary>
    public interface IPlotSurface
    {
        /// <summary>
        /// Converts the position to unit position.
        /// </summary>
        /// <param name="pt">The point to convert.</param>
        /// <returns>
        /// The converted position.
        /// </returns>
        Point PositionToUnit(Point pt);
        
        /// <summary>
        /// Converts the unit position to position.
        /// </summary>
        /// <param name="pt">The point to convert.</param>
        /// <returns>
        /// The converted position.
        /// </returns>
        Point UnitToPosition(Point pt);

        /// <summary>
        /// Converts the unit position to position.
        /// </summary>
        /// <param name="pt">The point to convert.</param>
        /// <returns>
        /// The converted position.
        /// </returns>
        Point RadiusToUnit(Point pt);

        /// <summary>
        /// Converts the unit position to position.
        /// </summary>
        /// <param name="pt">The point to convert.</param>
        /// <returns>
        /// The converted position.
        /// </returns>
        Point UnitToRadius(Point pt);
    }
}
