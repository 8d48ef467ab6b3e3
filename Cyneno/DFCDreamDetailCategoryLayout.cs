using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Category section of the dream detail page; spans the page width inside its margins.
    /// </summary>
    public class DFCDreamDetailCategoryLayout : DFCItemDetailCategoryLayout
    {
        public DFCDreamDetailCategoryLayout()
        {
            HorizontalOptions = LayoutOptions.Fill;
        }
    }
}
