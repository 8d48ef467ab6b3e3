using System.Diagnostics;

namespace Cyneno.Modules.Utility {
    /// <summary>
    /// Debug log of the modules and the app.
    /// </summary>
    public static class DFMUtilityLog {
        public static void LogLine(string message) {
            Debug.WriteLine(message);
        }
    }
}
