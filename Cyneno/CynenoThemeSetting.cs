/*
 * Static settable app theme; Purple is the enum's only value and the default.
 */
namespace Cyneno
{
    public static class CynenoThemeSetting
    {
        public enum CynenoTheme
        {
            Purple
        }

        public static CynenoTheme Theme { get; set; } = CynenoTheme.Purple;
    }
}
