namespace Thorlabs.MotionControl.DataLogger.Graphing.Model
{
    using System.Drawing;
    using System.Windows;
    using Point = System.Windows.Point;
    using Size = System.Windows.Size;

    /// <summary>
    /// Abstract base class which should be implemented for any class implementing a drawable shape on the graphs.
    /// </summary>
    public abstract class RenderableShape
    {
        /// <summary>
        /// Abstract Method: Cloned version of the object.
        /// </summary>
        /// <returns>New object with same properties.</returns>
        public abstract RenderableShape CloneShape();

        /// <summary>
        /// Abstract Method: How to interpret the class and draw it in the graph.
        /// </summary>
        /// <param name="graphics">Graphics context for the graph.</param>
        /// <param name="position">Absolute position of the data in graph area.</param>
        /// <param name="size">Size of the data in the graph area.</param>
        /// <param name="offset">Offset from the position specified.</param>
        public abstract void Render(Graphics graphics, PointF position, SizeF size, SizeF offset);

        /// <summary>
        /// Initializes a new instance of the <see cref="RenderableShape"/> class. The position of the item to paint is relative to the data - updates to chart
        /// </summary>
        /// <param name="position">Point defining the start position of the shape, to calculate an offset to use - in data coordinates.</param>
        /// <param name="size">Size of the object in data units.</param>
        /// <param name="offset">Offset from the position (in data coordinates).</param>
        protected RenderableShape(Point position, Size size, Size offset)
        {
            // Position, size and offset are fixed once constructed, so changing them means
            // building a new shape, for example from CloneShape.
            Position = position;
            Size = size;
            Offset = offset;
            // Defaults are a black foreground, a transparent background, an outline only and
            // scaling with the graph.
            Foreground = Brushes.Black;
            Background = Brushes.Transparent;
            Fill = false;
            FixedSize = false;
        }

        /// <summary>
        /// Gets the position at which to draw the item.
        /// </summary>
        public Point Position { get; private set; }

        /// <summary>
        /// Gets the size of the rendereableitem.
        /// </summary>
        public Size Size { get; private set; }

        /// <summary>
        /// Gets the offset in points from the given position.
        /// </summary>
        public Size Offset { get; private set; }

        /// <summary>
        /// Gets or sets the foreground of the item - line style, brush thickness, border colours.
        /// </summary>
        public Brush Foreground { get; set; }

        /// <summary>
        /// Gets or sets the background of the renderable object - if null, will use transparent
        /// </summary>
        public Brush Background { get; set; }

        /// <summary>
        /// Gets or sets whether the shape is filled with background or not.
        /// </summary>
        public bool Fill { get; set; }

        /// <summary>
        /// Gets or sets if the shape is a fixed size - if so, it is not scaled by the X and Y data factors in the graph and is to be rendered in absolute coordinates.
        /// </summary>
        public bool FixedSize { get; set; }
    }
}
