using System.Drawing;
using System.Windows;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Thorlabs.MotionControl.DataLogger.Graphing.Model
{
    /// <summary>
    /// Renderable rectangle object, from the given point with a given width and height.
    /// </summary>
    public class RenderableRectangle : RenderableShape
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RenderableRectangle"/> class.
        /// </summary>
        /// <param name="position">Position of the top left entry in graph coordinates.</param>
        /// <param name="size">Width/Height in graph coordinate terms.</param>
        /// <param name="offset">Offset in points of the rectangle from the position specified.</param>
        public RenderableRectangle(Point position, Size size, Size offset)
            : base(position, size, offset)
        {
        }

        /// <summary>
        /// Cloned version of the object.
        /// </summary>
        /// <returns>New object with same properties.</returns>
        public override RenderableShape CloneShape()
        {
            return new RenderableRectangle(Position, Size, Offset) { Background = Background, Foreground = Foreground, Fill = Fill, FixedSize = FixedSize };
        }

        /// <summary>
        /// How to interpret the class and draw it in the graph.
        /// </summary>
        /// <param name="graphics">Graphics context for the graph.</param>
        /// <param name="position">Absolute position of the data in graph area.</param>
        /// <param name="size">Size of the data in the graph area.</param>
        /// <param name="offset">Offset from the position specified.</param>
        public override void Render(Graphics graphics, PointF position, SizeF size, SizeF offset)
        {
            // Both filled and outline modes paint with Foreground. Background is not used for
            // drawing here.
            if (Fill)
            {
                // The rectangle extends from position plus offset by size, toward positive X and
                // Y.
                graphics.FillRectangle(Foreground, position.X + offset.Width, position.Y + offset.Height, size.Width, size.Height);
            }
            else
            {
                Pen borderPen = new Pen(Foreground, 0);
                graphics.DrawRectangle(borderPen, position.X + offset.Width, position.Y + offset.Height, size.Width, size.Height);
            }
        }
    }
}
