// Stand-in for the phone platform: the share sheet, printed as a notice before the next screen.
using System.Threading.Tasks;
using Cyneno.Modules.Utility;

namespace Cyneno.Host
{
    public class HostShare : IDFMUtilityShare
    {
        public Task ShareTextAndUriAndSubject(string text, string uri, string subject)
        {
            HostLog.Notice("share: subject \"" + subject + "\", uri \"" + uri + "\", text \"" + text?.Replace("\n", "\\n") + "\"");
            return Task.CompletedTask;
        }
    }
}
