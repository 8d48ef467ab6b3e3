using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Note section of the dream detail page; spans the page width inside its margins.
    /// </summary>
    public class DFCDreamDetailNoteLayout : DFCItemDetailNoteLayout
    {
        public DFCDreamDetailNoteLayout()
        {
            HorizontalOptions = LayoutOptions.Fill;
        }
    }
}
