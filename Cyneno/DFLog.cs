using System.Diagnostics;

namespace Cyneno
{
    public static class DFLog
    {
        /// <summary>Writes a warning line to the debug output.</summary>
        public static void W(string message)
        {
            Debug.WriteLine("[Cyneno] W: " + message);
        }
    }
}
