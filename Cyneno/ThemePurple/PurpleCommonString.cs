/*
 * Holds the Cancel caption used as the logout dialog's cancel button.
 */
namespace Cyneno.ThemePurple
{
    public static class PurpleCommonString
    {
        public const string Cancel_text = "Cancel";
    }
}
