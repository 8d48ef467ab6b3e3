/*
 * A Label subclass with no members of its own, used here for tappable label buttons.
 */
using Xamarin.Forms;

namespace Cyneno
{
    public class DFALabel : Label
    {
    }
}
