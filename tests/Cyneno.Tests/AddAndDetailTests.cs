/*
 * Drives the running app through its screens with the AppDriver helpers: taps, typing and pickers
 * return the screen as text, and the tests search that text for layout names, labels and entries.
 * Each test adds dreams, habits or tasks as a user would. It then checks three places in turn: the
 * screen, the local view models read through Main, and the server's records after a sync. Most
 * descriptions carry a random suffix from Unique, so a lookup by description picks this test's
 * record among any others the app and server already hold.
 */
using Cyneno.Modules.Auth;
using Cyneno.Server;
using Xunit;
using static Cyneno.Tests.AppDriver;

namespace Cyneno.Tests
{
    /// <summary>
    /// Add pages and detail pages of dreams, habits and tasks (J14-J23, J25-J26).
    /// </summary>
    public class AddAndDetailTests
    {
        /// <summary>
        /// Appends the first six characters of a Guid written without hyphens, so two calls with
        /// the same kind give different descriptions, such as "Habit" followed by six hex digits.
        /// </summary>
        private static string Unique(string kind) => kind + " " + Guid.NewGuid().ToString("N")[..6];

        /// <summary>
        /// Reads the view model list through Main and returns the first entry of that type whose
        /// description matches exactly, or null when none does; the draft test relies on that null
        /// to show that nothing was saved.
        /// </summary>
        private static DFAItemViewModel Local(string type, string description) =>
            Main(() => DFAItemViewModelManager.Instance.GetViewModelList(type).FirstOrDefault(v => v.Description == description));

        /// <summary>
        /// Starts from the menu each time, so it works from any page; saving leaves the dream list
        /// open, and the callers then tap the new dream there by its description.
        /// </summary>
        private static void AddDream(string description)
        {
            AtMenu();
            Tap("Label: Dream");
            Tap("dreamaddicon");
            Type("(What do you want to do?)", description);
            Tap("Save");
        }

        /// <summary>
        /// Beside with offset 1 names the control just after a day label, its toggle; with no days
        /// given, no day is toggled. The dream is chosen in the picker whose text starts with "No
        /// related dream [", and passing "No related dream" picks the unlinked choice.
        /// </summary>
        private static void AddHabit(string description, string dream, params string[] days)
        {
            AtMenu();
            Tap("Label: Habit");
            Tap("habitaddicon");
            Type("(What do you want to do?)", description);
            foreach (var day in days)
            {
                Run("toggle " + Beside("Label: " + day, 1));
            }
            Pick("No related dream [", dream);
            Tap("Save");
        }

        /// <summary>
        /// Tasks have no add icon or Save step here: only the description is typed into the task
        /// list's entry, and callers find the task by that description right after, both on screen
        /// and locally.
        /// </summary>
        private static void AddTask(string description)
        {
            AtMenu();
            Tap("Label: Task");
            Type("(What do you want to do?)", description);
        }

        /// <summary>Uploads what waits (parents first, so twice) and reads the user's records on the server.</summary>
        private static List<T> SyncedOnServer<T>(string route)
        {
            SyncNow();
            SyncNow();
            return OnServer<T>(route);
        }

        [Fact]
        public void AddDreamWithDueCategoryAndExampleReachesListAndServer()
        {
            // An empty add page saves nothing: Save returns to the dream list, and the dream count
            // stays what it was before the page opened.
            AtMenu();
            Tap("Label: Dream");
            int before = Main(() => DFAItemViewModelManager.Instance.GetViewModelList("dream").Count);
            Tap("dreamaddicon");
            var screen = Tap("Save");
            Assert.Contains("DFCDreamLayout", screen);
            Assert.Equal(before, Main(() => DFAItemViewModelManager.Instance.GetViewModelList("dream").Count));

            Tap("dreamaddicon");
            // Picking the Travel category lists its examples, and tapping one copies its text into
            // the description entry.
            Pick("General [", "Travel");
            Tap("Visit Japan");
            Assert.Contains("Entry: \"Visit Japan\"", Screen);
            // Turning the unchecked box on enables the due date; the picked day is stored as its
            // last second, 23:59:59, both locally and on the server.
            Toggle("CheckBox: off");
            Pick("DatePicker", "2031-05-06");
            screen = Tap("Save");
            Assert.Contains("Label: Visit Japan", screen);
            var dream = Main(() => DFAItemViewModelManager.Instance.GetViewModelList("dream").Single(v => v.Description == "Visit Japan"));
            Assert.Equal(("2031-05-06 23:59:59", "Travel"), Main(() => (dream.Due, dream.AbsoluteCategory)));

            // The category is not a field of the item: it reaches the server as a separate ItemTag
            // whose Iditem is the item's server id and whose description is the category name.
            var item = SyncedOnServer<Item>(DFMAuthConstants.ItemSelect).Single(i => i.Description == "Visit Japan");
            Assert.Equal(("dream", "2031-05-06 23:59:59"), (item.Type, item.Due));
            Assert.Contains(SyncedOnServer<ItemTag>(DFMAuthConstants.ItemTagSelect), t => t.Iditem == item.Id && t.Description == "Travel");
        }

        [Fact]
        public void ChangedDraftAsksBeforeItIsDropped()
        {
            var description = Unique("Draft");
            AtMenu();
            Tap("Label: Dream");
            Tap("dreamaddicon");
            // An untouched add page closes on Cancel at once, without asking.
            Assert.Contains("DFCDreamLayout", Tap("Cancel"));

            Tap("dreamaddicon");
            Type("(What do you want to do?)", description);
            // The first Cancel is the page's button, which asks; the second is the dialog's, which
            // keeps the page and the typed draft open.
            Assert.Contains("Your changes will be lost", Tap("Cancel"));
            var screen = Tap("Cancel");
            Assert.Contains("Entry: \"" + description + "\"", screen);
            Assert.DoesNotContain("Your changes will be lost", screen);
            // Back asks the same question, and Leave drops the draft without saving anything
            // locally.
            Assert.Contains("Your changes will be lost", Run("back"));
            screen = Tap("Leave");
            Assert.Contains("DFCDreamLayout", screen);
            Assert.DoesNotContain(description, screen);
            Assert.Null(Local("dream", description));

            // A category other than General is a change too.
            Tap("dreamaddicon");
            Pick("General [", "Health");
            Assert.Contains("Your changes will be lost", Run("back"));
            Assert.Contains("DFCDreamLayout", Tap("Leave"));

            // So is a repeat day on the habit add page.
            AtMenu();
            Tap("Label: Habit");
            Tap("habitaddicon");
            Run("toggle " + Beside("Label: Mon", 1));
            Assert.Contains("Your changes will be lost", Tap("Cancel"));
            Assert.Contains("DFCHabitLayout", Tap("Leave"));
        }

        [Fact]
        public void DreamDetailEditsTitleCategoryNoteAndMarksItAchieved()
        {
            var description = Unique("Dream");
            var renamed = Unique("Renamed");
            AddDream(description);
            Tap(description);
            Assert.Contains("DFCDreamEditLayout", Screen);
            // Clearing the title is not kept: the entry still shows the old title in quotes before
            // the new one is typed.
            Type(description, "");
            Assert.Contains("\"" + description + "\"", Screen);
            Type(description, renamed);
            Pick("General [", "Wealth");
            Type("(Add a note)", "Start in May");
            // Marking the dream done switches the icon to its on state and shows the achieved
            // popup, which a tap on the popup closes.
            var screen = Tap("detailactiondoneoff");
            Assert.Contains("DFCDreamAccomplishedPopup", screen);
            Assert.Contains("detailactiondoneon", screen);
            Assert.DoesNotContain("DFCDreamAccomplishedPopup", Tap("DFCDreamAccomplishedPopup"));
            Assert.Contains("Label: " + renamed, Run("back"));

            var dream = Local("dream", renamed);
            // Note, done flag and category are all held on the view model; on the server, the
            // first two are item fields and the category is again an ItemTag.
            Assert.Equal(("Start in May", 1, "Wealth"), Main(() => (dream.Note, dream.Accomplished, dream.AbsoluteCategory)));
            var item = SyncedOnServer<Item>(DFMAuthConstants.ItemSelect).Single(i => i.Id == dream.Id);
            Assert.Equal((renamed, "Start in May", 1), (item.Description, item.Note, item.Accomplished));
            Assert.Contains(SyncedOnServer<ItemTag>(DFMAuthConstants.ItemTagSelect), t => t.Iditem == item.Id && t.Description == "Wealth");
        }

        [Fact]
        public void MilestonesAddedAndCheckedShowTheProgress()
        {
            var description = Unique("Dream");
            AddDream(description);
            Tap(description);
            Tap("Dream progress");
            Type("(Add an action item)", "First step");
            // Typing an empty action item adds nothing, so the two steps give the "0 / 2" count.
            Type("(Add an action item)", "");
            var screen = Type("(Add an action item)", "Second step");
            Assert.Contains("0 / 2", screen);
            // Offset -1 names the control just before the label, the step's checkbox; checking one
            // step moves the count to "1 / 2".
            Run("toggle " + Beside("Label: First step", -1));
            Assert.Contains("1 / 2", Screen);

            var dream = Local("dream", description);
            // Milestones are items of type milestone whose Iditem is the dream's id; ordering them
            // by Priority gives the order they were typed in, with only the checked one
            // accomplished.
            var milestones = SyncedOnServer<Item>(DFMAuthConstants.ItemSelect).Where(i => i.Type == "milestone" && i.Iditem == dream.Id)
                .OrderBy(i => i.Priority).Select(i => (i.Description, i.Accomplished));
            Assert.Equal(new[] { ("First step", 1), ("Second step", 0) }, milestones);
        }

        [Fact]
        public void HabitAndTaskAreLinkedToADream()
        {
            var description = Unique("Dream");
            var habit = Unique("Habit");
            var task = Unique("Task");
            // Both are created unlinked, so the only link they get is the one made from the
            // dream's detail page below.
            AddHabit(habit, "No related dream", "Mon");
            AddTask(task);
            AddDream(description);
            Tap(description);
            // Each link button opens a list of habits or tasks; tapping one and then Done links it
            // and shows it under a heading with its count.
            Tap("dreamdetaillinkhabit");
            Tap("Label: " + habit);
            var screen = Tap("Done");
            Assert.Contains("Habit (1)", screen);
            Assert.Contains("Label: " + habit, screen);
            Tap("dreamdetaillinktask");
            Tap("Label: " + task);
            screen = Tap("Done");
            Assert.Contains("Task (1)", screen);
            Assert.Contains("Label: " + task, screen);

            var dream = Local("dream", description);
            var items = SyncedOnServer<Item>(DFMAuthConstants.ItemSelect);
            // Linking sets each item's Iditem to the dream's id.
            Assert.Equal(dream.Id, items.Single(i => i.Description == habit).Iditem);
            Assert.Equal(dream.Id, items.Single(i => i.Description == task).Iditem);
        }

        [Fact]
        public void HabitAddedWithDaysAndDreamThenItsDaysChange()
        {
            var dream = Unique("Dream");
            var habit = Unique("Habit");
            AddDream(dream);
            AddHabit(habit, dream, "Mon", "Wed");
            Assert.Contains("Label: " + habit, Screen);
            var viewModel = Local("habit", habit);
            // Mon and Wed give Dayofweek "5", bits 0 and 2 (1 + 4), and the chosen dream is kept
            // as the habit's Iditem.
            Assert.Equal(("5", Local("dream", dream).Id), Main(() => (viewModel.Dayofweek, viewModel.Iditem)));

            Tap(habit);
            // The detail page shows the repeat days as text built from the stored value, so
            // tapping that text opens the day toggles.
            var days = Main(() => DFCStringService.GenerateRepeatDaysString("5"));
            Tap(days);
            // Toggling Mon and Wed off and Sat and Sun on leaves bits 5 and 6, so 32 + 64 = 96.
            foreach (var day in new[] { "Mon", "Wed", "Sat", "Sun" })
            {
                Run("toggle " + Beside("Label: " + day, 1));
            }
            var screen = Tap("Save");
            Assert.Contains(Main(() => DFCStringService.GenerateRepeatDaysString("96")) + " {tap}", screen);
            Assert.Equal("96", viewModel.Dayofweek);

            // Habit formed shows its overlay, which back closes; a second tap restores the habit.
            Assert.Contains("DFCHabitAccomplishedPopup", Tap("Habit formed"));
            screen = Run("back");
            Assert.Contains("DFCHabitEditLayout", screen);
            Assert.DoesNotContain("DFCHabitAccomplishedPopup", screen);
            // Closing the overlay does not undo the mark: the habit stays accomplished until the
            // second tap.
            Assert.Equal(1, viewModel.Accomplished);
            Tap("Habit formed");
            Assert.Equal(0, viewModel.Accomplished);

            var item = SyncedOnServer<Item>(DFMAuthConstants.ItemSelect).Single(i => i.Description == habit);
            Assert.Equal(("96", Local("dream", dream).Id), (item.Dayofweek, item.Iditem));
        }

        [Fact]
        public void TaskDetailSetsDueDreamCategoryNoteAndDone()
        {
            var dream = Unique("Dream");
            var task = Unique("Task");
            AddDream(dream);
            AddTask(task);
            Tap(task);
            // The due date takes the same path as for dreams: the box enables the picker, and the
            // day is stored with 23:59:59.
            Toggle("CheckBox: off");
            Pick("DatePicker", "2030-01-02");
            Pick("No related dream [", dream);
            Pick("General [", "Career");
            Type("(Add a note)", "Call Ann");
            // Marking a task done also records an ItemHistory row for it with Accomplished 1,
            // which is checked on the server below.
            Assert.Contains("detailactiondoneon", Tap("detailactiondoneoff"));
            Run("back");
            var viewModel = Local("task", task);
            Assert.Equal(1, viewModel.Accomplished);

            var item = SyncedOnServer<Item>(DFMAuthConstants.ItemSelect).Single(i => i.Description == task);
            Assert.Equal(("2030-01-02 23:59:59", Local("dream", dream).Id, "Call Ann", 1), (item.Due, item.Iditem, item.Note, item.Accomplished));
            Assert.Contains(SyncedOnServer<ItemTag>(DFMAuthConstants.ItemTagSelect), t => t.Iditem == item.Id && t.Description == "Career");
            Assert.Contains(SyncedOnServer<ItemHistory>(DFMAuthConstants.ItemHistorySelect), h => h.Iditem == item.Id && h.Accomplished == 1);

            // Tapping done again on the reopened task clears the flag on the same view model.
            Tap(task);
            Assert.Contains("detailactiondoneoff", Tap("detailactiondoneon"));
            Assert.Equal(0, viewModel.Accomplished);
        }

        [Fact]
        public void DetailPagesDeleteDreamsWithOrWithoutRelatedItemsHabitsAndTasks()
        {
            string dream1 = Unique("Dream"), dream2 = Unique("Dream"), habit1 = Unique("Habit"), habit2 = Unique("Habit"),
                task1 = Unique("Task"), task2 = Unique("Task");
            AddDream(dream1);
            AddDream(dream2);
            AddHabit(habit1, dream1);
            AddHabit(habit2, dream2);
            AddTask(task1);
            AddTask(task2);
            Tap(task1);
            Pick("No related dream [", dream1);
            // The order matters for the Deleted check below: dream1 with habit1 and task1 linked
            // to it, then dream2 with habit2 linked to it, then task2, which is linked to nothing.
            var items = new[] { Local("dream", dream1), Local("habit", habit1), Local("task", task1), Local("dream", dream2), Local("habit", habit2), Local("task", task2) };

            AtMenu();
            Tap("Label: Dream");
            Tap(dream1);
            Assert.Contains("Also delete related habits and tasks", Tap("detailactiondelete"));
            // Ticking the box deletes dream1 together with its related habit and task; dream2 is
            // deleted with the box left off, so habit2 and task2 stay, giving 1, 1, 1, 1, 0, 0.
            Toggle("CheckBox: off");
            var screen = Tap("Delete");
            Assert.Contains("DFCDreamLayout", screen);
            Tap(dream2);
            Tap("detailactiondelete");
            screen = Tap("Delete");
            Assert.DoesNotContain(dream1, screen);
            Assert.DoesNotContain(dream2, screen);
            Assert.Equal(new[] { 1, 1, 1, 1, 0, 0 }, items.Select(i => i.Deleted));

            AtMenu();
            Tap("Label: Habit");
            Tap(habit2);
            // A habit's own delete asks with a "will be deleted" message, and the deleted row
            // leaves the list.
            Assert.Contains("will be deleted", Tap("detailactiondelete"));
            Assert.DoesNotContain(habit2, Tap("Delete"));
            AtMenu();
            Tap("Label: Task");
            Tap(task2);
            Tap("detailactiondelete");
            Assert.DoesNotContain(task2, Tap("Delete"));

            var ids = items.Select(i => i.Id).ToList();
            // Deletion is a flag: the server still returns all six records, each with Deleted 1.
            Assert.All(SyncedOnServer<Item>(DFMAuthConstants.ItemSelect).Where(i => ids.Contains(i.Id)), i => Assert.Equal(1, i.Deleted));
        }

        [Fact]
        public void ShareSendsTheDreamSummary()
        {
            var description = Unique("Dream");
            AddDream(description);
            Tap(description);
            // Share's output comes back as lines prefixed with "> ", and one of them holds "Dream:
            // " followed by the description.
            var output = Tap("detailactionshare");
            Assert.Contains(output.Split('\n'), l => l.StartsWith("> ") && l.Contains("Dream: " + description));
        }
    }
}
