namespace Thorlabs.MotionControl.DataLogger.Graphing.Model
{
    using System.Windows;
    using System.Drawing;
    using System.Drawing.Imaging;
    using Point = System.Windows.Point;
    using Size = System.Windows.Size;

    /// <summary>
    /// Renderable object which graphically displays the defined text in graph axis coordinates - using graphics as it works at all zoom levels.
    /// The offset is measured in points, scaling factor is equivalent to using the font size as the unit reference. May reduce this in future versions.
    /// </summary>
    public class RenderableText : RenderableShape
    {
        /// <summary>
        /// Gets the string to print
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Gets or sets the text font - helps to determine size of character glyphs when calculation widths etc.
        /// </summary>
        public Font Font { get; set; }

        /// <summary>
        /// Gets or sets whether border around text is shown.
        /// </summary>
        public bool Border { get; set; }

        /// <summary>
        /// Gets or sets the border outline color.
        /// </summary>
        public Brush BorderColor { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RenderableText"/> class.
        /// </summary>
        /// <param name="position">X/Y position to center text.</param>
        /// <param name="size">Size of text - acts as a scaling factor.</param>
        /// <param name="offset">Offset of text centre relative to point position (points, not data units).</param>
        /// <param name="text">Text string to print in coordinates.</param>
        public RenderableText(Point position, Size size, Size offset, string text)
            : base(position, size, offset)
        {
            // Defaults are Arial at size 12, with no border and a black border colour for when one
            // is turned on.
            Text = text;
            Font = new Font("Arial", 12);
            Border = false;
            BorderColor = Brushes.Black;
        }

        /// <summary>
        /// Cloned version of the object.
        /// </summary>
        /// <returns>New object with same properties.</returns>
        public override RenderableShape CloneShape()
        {
            return new RenderableText(Position, Size, Offset, Text) { Background = Background, Foreground = Foreground, Fill = Fill, FixedSize = FixedSize, Border = Border, BorderColor = BorderColor, Font = Font };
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
            // Create a detached surface so text is not too small - then just scale it and paint in right location - this is to deal with issues with smaller areas causing the text not to paint.
            Bitmap bitmapTxt = new Bitmap(1000, 1000, PixelFormat.Format32bppArgb);
            // Text is drawn at full size on a fixed 1000 by 1000 surface, so text larger than that
            // is cut off.
            Graphics grfx = Graphics.FromImage(bitmapTxt);
            SizeF measure = grfx.MeasureString(Text, Font);

            grfx.DrawString(Text, Font, Foreground, new RectangleF(0, 0, 1000, 1000));

            // Only have the width as the manipulation control function
            float width = size.Width;
            // Height keeps the measured aspect ratio. For example, text measured 80 wide and 20
            // high, drawn 40 wide, comes out 10 high.
            float height = (measure.Height * size.Width / measure.Width);
            // The source rectangle starts at measure.Height and has a negative height, so the text
            // is flipped vertically as it is copied.
            graphics.DrawImage(bitmapTxt, new RectangleF(position.X + offset.Width, position.Y + offset.Height, width, height), new RectangleF(0, measure.Height, measure.Width, -measure.Height), GraphicsUnit.Pixel);
            grfx.Dispose();
            bitmapTxt.Dispose();

            if (Border)
            {
                // A pen width of 0 draws a one-pixel line whatever the graphics transform.
                Pen borderPen = new Pen(BorderColor, 0);
                graphics.DrawRectangle(borderPen, position.X + offset.Width, position.Y + offset.Height, width, height);
            }
        }
    }
}
