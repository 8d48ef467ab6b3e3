// Stand-in for the phone platform: the system resources provider (no system styles).
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Cyneno.Host
{
    public class HostSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
