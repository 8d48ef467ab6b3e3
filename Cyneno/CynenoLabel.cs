/*
 * Derives from Label and adds no members, so it offers Label's API unchanged.
 */
using Xamarin.Forms;

namespace Cyneno
{
    public class CynenoLabel : Label
    {
    }
}
