namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels.Graphics
{
    using System.Windows;

    using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels.Graphics;

    /// <summary>
    /// An object that can be added to the <see cref="PlotSurfaceViewModel"/> or the <see cref="PositionGraphicViewModel"/> classes.
    /// </summary>
    public interface IPlotComponent
    {
        /// <summary>
        /// Sets the point position relative to the <see cref="IPlotSurface"/> it is contained on.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="update">
        /// If true, the dependent <see cref="PropertyChanged"/> is called using int the property name.
        /// </param>
        /// <remarks>
        /// This will also set the UnitPosition based on the stored <see cref="IPlotSurface"/>.
        /// </remarks>
        void SetPosition(Point point, bool update = true);

        /// <summary>
        /// Gets the point position relative to the <see cref="IPlotSurface"/> it is contained on.
        /// </summary>
        Point Position { get; }

        /// <summary>
        /// Sets the point position relative to the <see cref="IPlotSurface"/> it is contained on.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="update">
        /// If true, the dependent <see cref="PropertyChanged"/> is called using int the property name.
        /// </param>
        /// <remarks>
        /// This will also set the Position based on the stored <see cref="IPlotSurface"/>.
        /// </remarks>
        void SetUnitPosition(Point point, bool update = true);

        /// <summary>
        /// Gets the point position relative to the <see cref="IPlotSurface"/> it is contained on.
        /// </summary>
        Point UnitPosition { get; }

        /// <summary>
        /// Gets or sets the radius of the object.
        /// </summary>
        Point Radius { get; set; }

        /// <summary>
        /// Gets or sets the double version of Radius.
        /// </summary>
        /// <value>The diameter.</value>
        double Diameter { get; set; }

        /// <summary>
        /// Gets the unit position/mag on the <see cref="IPlotSurface"/> 
        /// </summary>
        Point UnitRadius { get; }
        
        /// <summary>
        /// Sets the <see cref="VectorViewModel.IsVisible"/> visibility if true.
        /// </summary>
        bool DisplayInControl { get; set; }
    }
}
