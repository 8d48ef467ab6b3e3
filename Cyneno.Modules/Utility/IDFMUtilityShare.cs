using System.Threading.Tasks;

namespace Cyneno.Modules.Utility {
    /// <summary>
    /// The platform's share sheet, registered with DependencyService by the platform.
    /// </summary>
    public interface IDFMUtilityShare {
        Task ShareTextAndUriAndSubject(string text, string uri, string subject);
    }
}
