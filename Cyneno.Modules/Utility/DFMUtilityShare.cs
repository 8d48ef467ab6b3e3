using System.Threading.Tasks;
using Xamarin.Forms;

namespace Cyneno.Modules.Utility {
    /// <summary>
    /// Hands a text, uri and subject to the platform's share sheet.
    /// </summary>
    public static class DFMUtilityShare {
        public static Task ShareTextAndUriAndSubject(string text, string uri, string subject) {
            return DependencyService.Get<IDFMUtilityShare>().ShareTextAndUriAndSubject(text, uri, subject);
        }
    }
}
