using System.Windows;
using System.Windows.Media;
using Thorlabs.MotionControl.DataLogger.Graphing.Model;
using Thorlabs.MotionControl.Tools.WPF;
using Size = System.Windows.Size;
using Thorlabs.MotionControl.Tools.WPF.UI.Converters;
using System.Linq;
using System;
using System.Runtime.Serialization.Formatters;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;

namespace Thorlabs.MotionControl.DataLogger.Graphing.Views.GDI
{
    #region Patterns & Delegates

    /// <summary>
    /// A drawing surface that owns named renderers and exposes the axis data used to map
    /// coordinates.
    /// </summary>
    public interface IGraphSurface
    {
        #region Properties

        /// <summary>
        /// XY Axis data
        /// </summary>
        XYGraphData GraphData { get; }

        #endregion

        #region Renderer Methods

        /// <summary>
        /// Checks if the named renderer is defined in this surface
        /// </summary>
        /// <param name="name">Name of the renderer</param>
        /// <returns></returns>
        bool IsRendererDefined(string name);

        /// <summary>
        /// Attaches the plot definition to the surface
        /// </summary>
        /// <param name="name">Key name of the plot definition</param>
        /// <param name="plotDefinition">renderer definition to attach</param>
        /// <returns></returns>
        IRenderable AttachRenderer(string name, IRenderable plotDefinition);

        /// <summary>
        /// Retrieves the renderer with the name given
        /// </summary>
        /// <param name="name">name of the renderer</param>
        /// <returns></returns>
        IRenderable GetRenderer(string name);

        /// <summary>
        /// Removes a renderer from the surface
        /// </summary>
        /// <param name="name">name of the renderer to remove</param>
        void RemoveRenderer(string name);

        /// <summary>
        /// Renders the graph
        /// </summary>
        /// <param name="wait">indicates if the function should wait until the render is completed</param>
        void RenderGraph(bool wait = false);

        #endregion
    }

    /// <summary>
    /// Something that can be rendere on a surface
    /// </summary>
    public interface IRenderable
    {
        /// <summary>
        /// Renders the structure on the surface
        /// </summary>
        /// <param name="graphics">graphics on which this structure is rendered</param>
        /// <param name="graphSurface">graphsurface in which this structure is rendered</param>
        void Render(System.Drawing.Graphics graphics, GDISurface graphSurface);

        /// <summary>
        /// Name of the render element
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Render order. The lower the order, the earlier it's drawn.
        /// </summary>
        int RenderOrder { get; }
    }
    #endregion //Patterns & Delegates

    #region Graph Object

    /// <summary>
    /// Tags the definition as an Axis/Title label
    /// </summary>
    public enum AxisLabelTag
    {
        /// <summary>
        /// Tick-value labels, which are restyled by the rotation and label font setters.
        /// </summary>
        Axis,
        /// <summary>
        /// Axis titles, which are restyled only by the title setters.
        /// </summary>
        Title,
        /// <summary>
        /// Neither axis nor title, so none of the XYGraphData setters touch it.
        /// </summary>
        Freeform
    }
    #endregion
}
