using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// The menu's wand button. DFCMenuLayout attaches the tap that opens the one-tap wizard and
    /// sets Padding, which insets the wand picture.
    /// </summary>
    public class DFCOneTapWizardButtonLayout : DFALayout
    {
        private readonly Image _wand;

        public DFCOneTapWizardButtonLayout()
        {
            BackgroundColor = Color.Transparent;

            _wand = new Image
            {
                Source = "menuonetapwizardbutton",
                Aspect = Aspect.AspectFit,
                InputTransparent = true
            };
            Children.Add(_wand);
        }

        /// <summary>
        /// x, y, width and height already exclude Padding.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _wand.Layout(new Rectangle(x, y, width, height));
        }
    }
}
