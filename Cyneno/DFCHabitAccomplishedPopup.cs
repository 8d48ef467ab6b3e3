using Cyneno.Localization;

namespace Cyneno
{
    /// <summary>
    /// Full-page overlay shown when the bound habit is marked formed; a tap closes it.
    /// </summary>
    public class DFCHabitAccomplishedPopup : DFCDreamAccomplishedPopup
    {
        public DFCHabitAccomplishedPopup() : base("habitaccomplished", LocalString.Habit_formed_text)
        {
        }
    }
}
