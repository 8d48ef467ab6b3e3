/*
 * Holds the fixed English heading for habit examples.
 */
namespace Cyneno.ThemePurple
{
    public static class PurpleHabitString
    {
        public const string Habit_examples_text = "Habit examples";
    }
}
