using System.Drawing;
using System.Windows;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Thorlabs.MotionControl.DataLogger.Graphing.Model
{
    /// <summary>
    /// Defined a renderable ellipse through its width and height in graph coordinates and the offset in points.
    /// </summary>
    public class RenderableEllipse : RenderableShape
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RenderableEllipse"/> class.
        /// </summary>
        /// <param name="position">Position of the centre of the ellipse.</param>
        /// <param name="size">Width and height of the ellipse major/minor axes.</param>
        /// <param name="offset">Offset in points from the position point - vertically (Height) and horizontally(Width).</param>
        public RenderableEllipse(Point position, Size size, Size offset)
            : base(position, size, offset)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RenderableEllipse"/> class.
        /// </summary>
        /// <param name="position">Centre position of the ellipse.</param>
        /// <param name="size">Width and height major/minor axes of the ellipse.</param>
        public RenderableEllipse(Point position, Size size)
            : base(position, size, new Size())
        {
        }

        /// <summary>
        /// Cloned version of the object.
        /// </summary>
        /// <returns>New object with same properties.</returns>
        public override RenderableShape CloneShape()
        {
            return new RenderableEllipse(Position, Size, Offset) { Background = Background, Foreground = Foreground, Fill = Fill, FixedSize = FixedSize };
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
            if (Fill)
            {
                // Size is taken as the half-axes about the centre. For example, a centre at (10,
                // 10) with size (3, 2) gives bounds starting at (7, 8) that are 6 wide and 4 high.
                graphics.FillEllipse(Foreground, position.X - size.Width + offset.Width, position.Y - size.Height + offset.Height, 2 * size.Width, 2 * size.Height);
            }
            else
            {
                Pen borderPen = new Pen(Foreground, 0);
                // The outline uses the same bounds as the filled case, with a one-pixel pen.
                graphics.DrawEllipse(borderPen, position.X - size.Width + offset.Width, position.Y - size.Height + offset.Height, 2 * size.Width, 2 * size.Height);
            }
        }
    }
}
