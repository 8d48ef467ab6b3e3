/*
 * Holds the fixed English heading for dream examples.
 */
namespace Cyneno.ThemePurple
{
    public static class PurpleDreamString
    {
        public const string Dream_examples_text = "Dream examples";
    }
}
