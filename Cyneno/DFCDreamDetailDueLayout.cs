using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Due date section of the dream detail page; spans the page width inside its margins.
    /// </summary>
    public class DFCDreamDetailDueLayout : DFCItemDetailDueLayout
    {
        public DFCDreamDetailDueLayout()
        {
            HorizontalOptions = LayoutOptions.Fill;
        }
    }
}
