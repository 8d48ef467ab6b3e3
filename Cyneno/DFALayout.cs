using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Base of the app's layouts: children are added to Children and placed by the subclass in
    /// LayoutChildren.
    /// </summary>
    public class DFALayout : Layout<View>
    {
        /// <summary>
        /// Called by the page stack each time the layout is shown.
        /// </summary>
        public virtual void OnAppearing()
        {
        }

        /// <summary>
        /// Refreshes the shown contents.
        /// </summary>
        public virtual void DFAUpdate()
        {
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
        }
    }
}
