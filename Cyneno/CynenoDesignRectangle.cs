using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// A design rectangle on the 360x640 canvas. X is from the left edge; Y is from the top, or,
    /// for the FromBottom and FromMiddle methods, the distance up from the bottom edge or down
    /// from the vertical centre to the rectangle's top.
    /// </summary>
    public class CynenoDesignRectangle
    {
        public CynenoDesignRectangle(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }

        public Rectangle RectangleInLayout(double x, double y)
        {
            return new Rectangle(x + X, y + Y, Width, Height);
        }

        public Rectangle RectangleInLayoutFromBottom(double x, double y, double width, double height)
        {
            return new Rectangle(x + X, y + height - Y, Width, Height);
        }

        public Rectangle RectangleInLayoutFromMiddle(double x, double y, double width, double height)
        {
            return new Rectangle(x + X, y + height / 2 + Y, Width, Height);
        }
    }
}
