/*
 * Drives the running app through the screen text it reports and checks both the app's local
 * managers and the server's rows afterwards. Each test makes its own uniquely named items, so
 * leftovers from other tests on the shared app cannot match. LineAbove is the core helper: it
 * finds a description on the screen, walks up to the nearest line holding a marker, and returns
 * that line's leading number and last word. Taps and toggles are then sent by that number. Several
 * tests end with SyncNow and compare local records with what OnServer returns.
 */
using Cyneno.Modules.Auth;
using Newtonsoft.Json;
using Xunit;
using static Cyneno.Tests.AppDriver;

namespace Cyneno.Tests
{
    /// <summary>
    /// The Today screen and the task list: habits checked by day, tasks due on a day, sort and filter, quick-add,
    /// select all and delete, reorder by drag (J10-J13, J24, J27).
    /// </summary>
    public class ListAndTodayTests
    {
        /// <summary>
        /// Appends the first 6 of the 32 hex digits of a new Guid, giving for example "Habit
        /// 3f9a1c", so two calls with the same word still differ.
        /// </summary>
        private static string Unique(string what) => what + " " + Guid.NewGuid().ToString("N")[..6];

        /// <summary>The number and last word of the nearest line above description's showing marker.</summary>
        private static (int, string) LineAbove(string description, string marker)
        {
            // Screen is read once, so the search and the walk up see the same snapshot.
            var lines = Screen.Split('\n');
            // Takes the last line holding description, so a row lower on the screen wins over an
            // earlier mention of the same text.
            int i = Array.FindLastIndex(lines, l => l.Contains(description));
            Assert.True(i >= 0, "no \"" + description + "\" on the screen:\n" + string.Join("\n", lines));
            while (!lines[i].Contains(marker)) i--;
            // A line such as "[12] Image: itemcheckoff" splits on spaces into "[12]" first and
            // "itemcheckoff" last.
            var parts = lines[i].Trim().Split(' ');
            // Brackets are trimmed before parsing, so "[12]" gives 12. A first word that is not a
            // number leaves number at 0.
            int.TryParse(parts[0].Trim('[', ']'), out int number);
            return (number, parts[^1]);
        }

        /// <summary>The number and image of the check button in the row showing description.</summary>
        private static (int, string) CheckOf(string description) => LineAbove(description, "itemcheck");

        /// <summary>
        /// The row's number is taken from its cell line, not its check button; the drag and select
        /// taps use it.
        /// </summary>
        private static int RowOf(string description) => LineAbove(description, "DFAItemViewCell").Item1;

        /// <summary>
        /// Sends the check button's number as a raw tap command.
        /// </summary>
        private static void TapCheckOf(string description) => Run("tap " + CheckOf(description).Item1);

        /// <summary>Toggles the switch shown after the label.</summary>
        /// <summary>Whether first shows above second.</summary>
        private static bool Above(string first, string second)
        {
            var screen = Screen;
            Assert.Contains(first, screen);
            Assert.Contains(second, screen);
            // Compares first occurrences only, which works because every name from Unique is
            // distinct.
            return screen.IndexOf(first) < screen.IndexOf(second);
        }

        /// <summary>Menu Habit → add → a habit repeated every day.</summary>
        private static void AddHabitFromTheMenu(string description)
        {
            AtMenu();
            Tap("menuhabitbuttonlarge");
            Tap("habitaddicon");
            Type("What do you want to do?", description);
            // Toggles an off checkbox seven times, one per weekday, so the habit repeats on every
            // day.
            for (int day = 0; day < 7; day++)
            {
                Toggle("CheckBox: off");
            }
            Tap("Save");
            // Waits until the new habit is listed before the caller goes on.
            WaitFor(description);
        }

        [Fact]
        public void CheckingAHabitOnTodayAndOnAnotherDayRecordsThoseDaysAndUploadsThem()
        {
            var habit = Unique("Habit");
            AddHabitFromTheMenu(habit);
            AtMenu();
            Tap("menutodaygradient");
            // Switches the Today screen to its habit list.
            Tap("Habit {tap}");
            // The check image's last word tells checked from unchecked; a new habit starts
            // unchecked today.
            Assert.Equal("itemcheckoff", CheckOf(habit).Item2);
            TapCheckOf(habit);
            Assert.Equal("itemcheckon", CheckOf(habit).Item2);

            // "Show checked" off hides the habit on the day it is checked only.
            Run("toggle " + Beside("Show checked", 1));
            // The filter is off, so the habit checked today vanishes from today's list.
            Assert.DoesNotContain(habit, Screen);
            // "›" moves one day ahead. The habit is unchecked there, so it still shows with the
            // filter off.
            Tap("›");
            Assert.Equal("itemcheckoff", CheckOf(habit).Item2);
            // Turns the filter back on, so the later taps see the habit on every day.
            Run("toggle " + Beside("Show checked", 1));
            // Checking a day again changes its one record.
            TapCheckOf(habit);
            TapCheckOf(habit);
            Assert.Equal("itemcheckoff", CheckOf(habit).Item2);
            TapCheckOf(habit);
            // Back on today, the earlier check is still in place.
            Tap("Today");
            Assert.Equal("itemcheckon", CheckOf(habit).Item2);

            // Uploads before the local and server histories are compared.
            SyncNow();
            var id = Main(() => DFAItemModelManager.Instance.GetItemModelList("habit").First(i => i.Description == habit).ValidID);
            var days = new[] { DateTime.Today.ToString("yyyy-MM-dd"), DateTime.Today.AddDays(1).ToString("yyyy-MM-dd") };
            var local = Main(() => DFAItemHistoryManager.Instance.GetItemHistoryListByIditem(id));
            // Exactly today and tomorrow. The yyyy-MM-dd text sorts in date order, so OrderBy on
            // strings matches the expected array.
            Assert.Equal(days, local.Select(h => h.Date).OrderBy(d => d));
            Assert.All(local, h => Assert.Equal(1, h.Checked));
            var remote = OnServer<DFAItemHistory>(DFMAuthConstants.ItemHistorySelect).Where(h => h.Iditem == id);
            // Only the checked server rows for this item are compared with the two days.
            Assert.Equal(days, remote.Where(h => h.Checked == 1).Select(h => h.Date).OrderBy(d => d));
        }

        /// <summary>Menu Task → the quick-add entry.</summary>
        private static void AddTaskFromTheMenu(string description)
        {
            AtMenu();
            Tap("menutaskbuttonlarge");
            Type("What do you want to do?", description);
            WaitFor(description);
        }

        [Fact]
        public void ATaskDueOnAChosenDayIsOnTodaysTaskViewForThatDayOnlyAndIsCompletedThere()
        {
            var task = Unique("Due");
            // Due two days ahead, so today and tomorrow must both leave it out.
            var due = DateTime.Today.AddDays(2);
            AddTaskFromTheMenu(task);
            Tap(task);
            // Switches on the due date before the picker sets it.
            Toggle("CheckBox: off");
            Pick("DatePicker", due.ToString("yyyy-MM-dd"));
            Tap("commonbackbuttongray");

            AtMenu();
            Tap("menutodaygradient");
            Tap("Task {tap}");
            // Neither today nor tomorrow lists the task; the second "›" reaches the due day.
            Assert.DoesNotContain(task, Screen);
            Tap("›");
            Assert.DoesNotContain(task, Screen);
            Tap("›");
            Assert.Equal("itemcheckoff", CheckOf(task).Item2);
            TapCheckOf(task);
            Assert.Equal("itemcheckon", CheckOf(task).Item2);
            // Checking it on the Today view marks the task accomplished in the app's item list.
            Assert.Equal(1, Main(() => DFAItemModelManager.Instance.GetItemModelList("task").Single(i => i.Description == task).Accomplished));
            Tap("Today");
            // Back on today the accomplished task is again absent.
            Assert.DoesNotContain(task, Screen);
        }

        [Fact]
        public void SortOrderAndFiltersOfTheTaskListChangeItsRows()
        {
            var general = Unique("Sorted");
            var health = Unique("Sorted");
            AddTaskFromTheMenu(general);
            // Typing into the still-open quick-add entry adds a second task.
            Type("What do you want to do?", health);
            Tap(health);
            // Moves the second task from General to Health.
            Pick("General [", "Health");
            Tap("commonbackbuttongray");
            // Without a sort order the newer task is listed first.
            Assert.True(Above(health, general));

            Pick("(Sort)", "Category");
            // Sorting by category puts the General task above the Health one.
            Assert.True(Above(general, health));
            // Tapping the sort label clears the sort, which restores the newest-first order and
            // removes the label.
            Tap("Sorted by Category");
            Assert.True(Above(health, general));
            Assert.DoesNotContain("Sorted by", Screen);

            // The star follows the check button in the row.
            Run("tap " + (CheckOf(general).Item1 + 1));
            // Starred only leaves just the General task; turning it off brings Health back.
            Run("toggle " + Beside("Starred only", 1));
            Assert.Contains(general, Screen);
            Assert.DoesNotContain(health, Screen);
            Run("toggle " + Beside("Starred only", 1));
            Assert.Contains(health, Screen);

            // Checking Health makes it accomplished, so hiding accomplished tasks hides it.
            TapCheckOf(health);
            Run("toggle " + Beside("Show accomplished", 1));
            Assert.Contains(general, Screen);
            Assert.DoesNotContain(health, Screen);
            Run("toggle " + Beside("Show accomplished", 1));
            Assert.Contains(health, Screen);
        }

        [Fact]
        public void AQuickAddedTaskIsListedWithACreationRecordAndReachesTheServerAndAnEmptyEntryAddsNothing()
        {
            var task = Unique("Quick");
            AddTaskFromTheMenu(task);
            var item = Main(() => DFAItemModelManager.Instance.GetItemModelList("task").Single(i => i.Description == task));
            var created = Main(() => DFAItemHistoryManager.Instance.GetItemHistoryListByIditem(item.ValidID)).Single();
            // The new task has exactly one history row, marked as its creation and dated today.
            Assert.Equal((1, DateTime.Today.ToString("yyyy-MM-dd")), (created.Created, created.Date));

            SyncNow();
            // After the sync the item no longer carries a temporary id, so its Id can be matched
            // on the server.
            Assert.False(item.TemporaryID);
            Assert.Contains(OnServer<DFAItemModel>(DFMAuthConstants.ItemSelect), i => i.Id == item.Id && i.Description == task);
            Assert.Contains(OnServer<DFAItemHistory>(DFMAuthConstants.ItemHistorySelect), h => h.Iditem == item.Id && h.Created == 1);

            // Counts tasks before an empty entry, so the comparison shows that nothing was added.
            var count = Main(() => DFAItemModelManager.Instance.GetCount("task"));
            Type("What do you want to do?", "");
            Assert.Equal(count, Main(() => DFAItemModelManager.Instance.GetCount("task")));
        }

        [Fact]
        public void SelectAllAndDeleteInEditModeDeletesTheSelectedTasksOnly()
        {
            var kept = Unique("Bulk");
            var deleted = Unique("Bulk");
            AddTaskFromTheMenu(kept);
            Type("What do you want to do?", deleted);
            // Edit mode shows a select image on each row; LineAbove reads it from the nearest
            // "Image: iconselect" line.
            Tap("Edit");
            Tap("Select all");
            Assert.Equal("iconselectall", LineAbove(kept, "Image: iconselect").Item2);
            // Tapping the row itself deselects only the kept task.
            Run("tap " + RowOf(kept));
            Assert.Equal("iconselectoff", LineAbove(kept, "Image: iconselect").Item2);
            Assert.Equal("iconselectall", LineAbove(deleted, "Image: iconselect").Item2);
            Tap("Delete");
            // Cancelling the confirmation keeps the selected task.
            Tap("Cancel");
            Assert.Contains(deleted, Screen);
            Tap("Delete");
            // The second "Delete" is the confirmation button, so the selected task goes.
            Tap("Button: Delete");
            Assert.DoesNotContain(deleted, Screen);
            Assert.Contains(kept, Screen);
            Tap("Done");

            SyncNow();
            // On the server a deleted task remains as a row with Deleted set to 1, and the kept
            // one has 0.
            Assert.Contains(OnServer<DFAItemModel>(DFMAuthConstants.ItemSelect), i => i.Description == deleted && i.Deleted == 1);
            Assert.Contains(OnServer<DFAItemModel>(DFMAuthConstants.ItemSelect), i => i.Description == kept && i.Deleted == 0);
        }

        [Fact]
        public void DraggingARowInEditModeMovesItAndItsPriorityFollows()
        {
            var names = new[] { Unique("Drag"), Unique("Drag"), Unique("Drag") };
            AddTaskFromTheMenu(names[0]);
            Type("What do you want to do?", names[1]);
            Type("What do you want to do?", names[2]);
            // New tasks go on top, so the order starts as 2, 1, 0.
            Assert.True(Above(names[2], names[1]) && Above(names[1], names[0]));

            Tap("Edit");
            // Drags the bottom row onto the top row's place, giving 0, 2, 1.
            Run("drag " + RowOf(names[0]) + " " + RowOf(names[2]));
            Tap("Done");
            Assert.True(Above(names[0], names[2]) && Above(names[2], names[1]));
            var priorities = Main(() => names.Select(n => DFAItemModelManager.Instance.GetItemModelList("task").Single(i => i.Description == n).Priority).ToList());
            // Priority grows down the list, so the new order must give 0 < 2 < 1. The values are
            // shown on failure.
            Assert.True(priorities[0] < priorities[2] && priorities[2] < priorities[1], string.Join(",", priorities));

            SyncNow();
            var server = OnServer<DFAItemModel>(DFMAuthConstants.ItemSelect);
            // The server holds the same priorities, in the same order of names.
            Assert.Equal(priorities, names.Select(n => server.Single(i => i.Description == n).Priority));
        }
    }
}
