/*
 * An ImageButton with a transparent background whose image is fitted inside its bounds without
 * changing its aspect ratio.
 */
using Xamarin.Forms;

namespace Cyneno
{
    public class DFCImageButton : ImageButton
    {
        public DFCImageButton()
        {
            BackgroundColor = Color.Transparent;
            Aspect = Aspect.AspectFit;
        }
    }
}
