using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Clips its content to a rounded rectangle.
    /// </summary>
    public class DFFrame : Frame
    {
        public DFFrame(View content, double cornerRadius)
        {
            Content = content;
            CornerRadius = (float)cornerRadius;
            Padding = 0;
            HasShadow = false;
            IsClippedToBounds = true;
            BackgroundColor = Color.Transparent;
        }
    }
}
