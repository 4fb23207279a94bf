using System.Drawing;
using System.Windows;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Thorlabs.MotionControl.DataLogger.Graphing.Model
{
    /// <summary>
    /// Renderable line from a given point to another point. The offset defined the end point.
    /// </summary>
    public class RenderableLine : RenderableShape
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RenderableLine"/> class.
        /// </summary>
        /// <param name="position">Start position of the line in graph space.</param>
        /// <param name="size">Points size of the line (in terms of graph point values).</param>
        /// <param name="offset">Points designating the second end point of the line.</param>
        public RenderableLine(Point position, Size size, Size offset)
            : base(position, size, offset)
        {
        }

        /// <summary>
        /// Cloned version of the object.
        /// </summary>
        /// <returns>New object with same properties.</returns>
        public override RenderableShape CloneShape()
        {
            return new RenderableLine(Position, Size, Offset){Background = Background, Foreground = Foreground, Fill = Fill, FixedSize = FixedSize};
        }

        /// <summary>
        /// Abstract renderer to ensure all Renderable Shapes have a rendering method.
        /// </summary>
        /// <param name="graphics">Graphics context for the graph.</param>
        /// <param name="position">Absolute position of the data in graph area.</param>
        /// <param name="size">Size of the data in the graph area.</param>
        /// <param name="offset">Offset from the position specified.</param>
        public override void Render(Graphics graphics, PointF position, SizeF size, SizeF offset)
        {
            // The line runs from position plus offset to that point plus size, so size is the
            // vector to the second end. A zero-width pen keeps it one pixel thick.
            Pen linePen = new Pen(Foreground, 0);
            graphics.DrawLine(linePen, position.X + offset.Width, position.Y + offset.Height, position.X + offset.Width + size.Width, position.Y + offset.Height + size.Height);
        }
    }
}
