using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// A StackLayout subclass with an empty body, so it behaves just like StackLayout.
    /// </summary>
    public class DFCStackLayout : StackLayout
    {
    }
}
