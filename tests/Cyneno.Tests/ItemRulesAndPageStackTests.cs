/*
 * Exercises the item models directly for the sync and statistics rules, and goes through the
 * driver for the page stack and swipe deletion. Items are built by NewItem inside Main and
 * uploaded by repeated syncs in SyncUntil. EditOnServer changes them on the server to act as a
 * second device. The app and server keep what earlier tests made, so checks filter by unique names
 * or compare counts before and after. Tests that alter shared state, such as the page stack or
 * other habits' checks, put it back before they end.
 */
using Cyneno.Modules.Auth;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static Cyneno.Tests.AppDriver;

namespace Cyneno.Tests
{
    /// <summary>
    /// The item models' sync rules, priorities, habit schedule, stats groups and streaks (issue 5), and the page
    /// stack, back and the delete confirmation (issue 6).
    /// </summary>
    public class ItemRulesAndPageStackTests
    {
        /// <summary>
        /// Holds only the fields these tests read; it serves both the item route and the item-tag
        /// route.
        /// </summary>
        private class Row
        {
            public string Id { get; set; }
            public string Iditem { get; set; }
            public string Description { get; set; }
            public int Deleted { get; set; }
        }

        private static string Unique(string prefix) => prefix + " " + Guid.NewGuid().ToString("N")[..6];

        /// <summary>
        /// An item built and added as the app's add pages build them: a temporary id until the upload. Runs on the
        /// main thread.
        /// </summary>
        private static DFAItemModel NewItem(string type, string description, string iditem = null, string dayofweek = null)
        {
            var item = new DFAItemModel
            {
                Idowner = DFMAuthManager.Instance.DFMUser.Id,
                Iditem = iditem,
                Type = type,
                Priority = DFAItemModelManager.Instance.GetCount(type, iditem),
                Description = description,
                Dayofweek = dayofweek,
                TempID = DFUtility.GetTempID(),
                TemporaryID = true,
            };
            // Milestones get no category; every other type starts in General.
            if (type != "milestone")
            {
                item.Category = "General";
            }
            DFAItemModelManager.Instance.AddItem(item);
            return item;
        }

        /// <summary>Another device saves the item with another description.</summary>
        private static void EditOnServer(DFAItemModel item, string description)
        {
            // The live model is serialized through Main, so the post carries its id and other
            // fields and only the description differs; the server then changes the existing record
            // rather than adding one.
            var json = JObject.Parse(Main(() => JsonConvert.SerializeObject(item)));
            json["Description"] = description;
            ServerPost(DFMAuthConstants.ItemInsertOrUpdate, json.ToString());
        }

        /// <summary>
        /// Syncs at most eight times and stops as soon as done holds, checking it through Main
        /// before each round; if done is already true, no sync runs. The final assert reports the
        /// given text when eight rounds were not enough.
        /// </summary>
        private static void SyncUntil(Func<bool> done, string what)
        {
            for (int i = 0; i < 8 && !Main(done); i++)
            {
                SyncNow();
            }
            Assert.True(Main(done), what);
        }

        [Fact]
        public void MilestonesOfADreamWithATemporaryIdFollowItToItsServerId()
        {
            AtMenu();
            string name = Unique("Dream");
            // Both milestones take the dream's ValidID while it is still temporary, before any
            // sync.
            var (dream, milestones) = Main(() =>
            {
                var d = NewItem("dream", name);
                return (d, new[] { NewItem("milestone", name + " step 1", d.ValidID), NewItem("milestone", name + " step 2", d.ValidID) });
            });

            // Uploaded means the dream no longer has a temporary id and no milestone still waits
            // for upload.
            SyncUntil(() => !dream.TemporaryID && milestones.All(m => !m.UpdateDBRemote), "dream and milestones uploaded");

            // The dream now has its server id, and the milestones' Iditem has followed it: looking
            // them up by that id finds both, locally, in the view models after SyncViewModels, and
            // on the server.
            Assert.DoesNotContain("temp", dream.Id);
            Main(() => DFAItemModelManager.Instance.SyncViewModels());
            Assert.Equal(milestones, Main(() => DFAItemModelManager.Instance.GetItemModelListByIditem(dream.Id)));
            Assert.Equal(2, Main(() => DFAItemViewModelManager.Instance.GetViewModelListCount("milestone", dream.Id)));
            Assert.Equal(new[] { name + " step 1", name + " step 2" },
                OnServer<Row>(DFMAuthConstants.ItemSelect).Where(r => r.Iditem == dream.Id && r.Deleted == 0).Select(r => r.Description).OrderBy(d => d));
        }

        [Fact]
        public async Task AnEditIsUploadedAndAPullLeavesAPendingEditAlone()
        {
            AtMenu();
            string name = Unique("Dream");
            var dream = Main(() => NewItem("dream", name));
            SyncUntil(() => !dream.TemporaryID && !dream.UpdateDBRemote, "dream uploaded");

            // With nothing waiting for upload, a pull takes another device's change.
            EditOnServer(dream, name + " A");
            SyncUntil(() => dream.Description == name + " A", "server's change pulled");

            // While the user's edit waits for upload, a pull keeps it.
            Tap("Dream");
            Tap(name + " A");
            // The model was serialized while it still read A, so the server's copy now differs
            // from both the pulled A and the B typed next.
            EditOnServer(dream, name + " C");
            Type("DFCItemDetailDescriptionLayout", name + " B");
            await Main(() => DFAItemModelManager.Instance.SelectItemAndTag());
            Assert.Equal(name + " B", Main(() => dream.Description));

            // Leaving the page lets the pending edit upload, so the server ends with B in place of
            // C.
            Run("back");
            SyncUntil(() => !dream.UpdateDBRemote, "edit uploaded");
            Assert.Equal(name + " B", OnServer<Row>(DFMAuthConstants.ItemSelect).Single(r => r.Id == dream.Id).Description);
        }

        [Fact]
        public void TheCategoryOfANewItemIsTheOneReadBackAfterUpload()
        {
            AtMenu();
            var task = Main(() =>
            {
                var t = NewItem("task", Unique("Task"));
                // The category is changed after AddItem and before any sync, so the upload must
                // carry Travel, not the General that NewItem set.
                t.Category = "Travel";
                return t;
            });
            SyncUntil(() => !task.TemporaryID && DFAItemModelManager.Instance.FindItemTagByItem(task)?.UpdateDBRemote == false, "task and tag uploaded");
            // One more sync after the tag is uploaded reads the records back, so the check below
            // sees the server's copy and not only the local value.
            SyncNow();

            Assert.Equal("Travel", Main(() => task.AbsoluteCategory));
            Assert.Equal("Travel", OnServer<Row>(DFMAuthConstants.ItemTagSelect).Single(r => r.Iditem == task.Id).Description);
        }

        [Fact]
        public void ListingItemsRenumbersTheirPrioritiesButNotTheFullMilestoneList()
        {
            AtMenu();
            var (full, listed, dirty) = Main(() =>
            {
                var dream = NewItem("dream", Unique("Dream"));
                var steps = new[] { ("a", 5), ("b", 0), ("c", 9) }.Select(p =>
                {
                    var m = NewItem("milestone", p.Item1, dream.ValidID);
                    // Priorities 5, 0 and 9 are set by hand and the upload flag is cleared, so the
                    // flag afterwards shows which items the listing rewrote.
                    m.Priority = p.Item2;
                    m.UpdateDBRemote = false;
                    return m;
                }).ToList();
                var manager = DFAItemModelManager.Instance;
                // The unfiltered milestone list leaves the priorities as they were: 5, 0, 9.
                var all = manager.GetItemModelList("milestone").Where(steps.Contains).Select(m => m.Priority).ToList();
                // Listing by dream sorts by priority and renumbers from 0: b keeps 0, a goes from
                // 5 to 1, and c goes from 9 to 2.
                var ofDream = manager.GetItemModelList("milestone", dream.ValidID).Select(m => m.Description + m.Priority).ToList();
                return (all, ofDream, steps.Select(m => m.UpdateDBRemote).ToList());
            });

            Assert.Equal(new[] { 5, 0, 9 }, full);
            Assert.Equal(new[] { "b0", "a1", "c2" }, listed);
            // Only changed priorities are written, so only those items wait for upload.
            Assert.Equal(new[] { true, false, true }, dirty);
        }

        [Fact]
        public void AHabitIsScheduledOnItsRepeatDaysOnly()
        {
            AtMenu();
            // A Sunday and the three days after it, Monday to Wednesday; habits from other tests
            // count too, so only the change from before is checked.
            var sunday = new DateTime(2023, 12, 31);
            int[] Scheduled() => Main(() => Enumerable.Range(0, 4).Select(i => DFAItemHistoryManager.Instance.NumHabitScheduled(sunday.AddDays(i))).ToArray());
            var before = Scheduled();

            // Monday and Wednesday (bits 0 and 2), and Sunday alone (bit 6).
            Main(() => NewItem("habit", Unique("Habit"), dayofweek: "5"));
            Main(() => NewItem("habit", Unique("Habit"), dayofweek: "64"));

            // Sunday gains 1 from "64", Monday and Wednesday gain 1 each from "5", and Tuesday
            // gains nothing: 1, 1, 0, 1.
            Assert.Equal(new[] { 1, 1, 0, 1 }, Scheduled().Zip(before, (a, b) => a - b));
        }

        [Fact]
        public void TasksCompletedOnSundayAndTheNextMondayFallInDifferentWeeks()
        {
            AtMenu();
            // Steps back to the Monday on or before today, so the Sunday before it is the last day
            // of the previous week.
            var monday = DateTime.Today;
            while (monday.DayOfWeek != DayOfWeek.Monday)
            {
                monday = monday.AddDays(-1);
            }
            string onSunday = Unique("Task"), onMonday = Unique("Task");
            Main(() =>
            {
                foreach (var (name, day) in new[] { (onSunday, monday.AddDays(-1)), (onMonday, monday) })
                {
                    var task = NewItem("task", name);
                    task.Accomplished = 1;
                    DFAItemHistoryManager.Instance.ProcessItemChecked(task, day, 1);
                }
            });

            // Groups are weeks from Monday to Sunday, newest first, and each group's text is its
            // date range.
            var weeks = Main(() => DFAItemHistoryManager.Instance.GetTaskCompletedHistoryGroupList(3));

            Assert.Equal($"{monday:MMM d} - {monday.AddDays(6):MMM d}", weeks[0].Text);
            // The Monday task is in the newest week, dated that Monday, while the Sunday task
            // falls into the week before.
            Assert.Contains(weeks[0], t => t.Text == onMonday && t.Date == monday);
            Assert.DoesNotContain(weeks[0], t => t.Text == onSunday);
            Assert.Contains(weeks[1], t => t.Text == onSunday);
        }

        [Fact]
        public void StreaksCountCheckedDaysInARowAndAGapEndsThem()
        {
            AtMenu();
            // The perfect-day walk starts from the habits' registration dates, which come with the upload.
            SyncUntil(() => DFAItemModelManager.Instance.GetItemModelList("habit").All(h => h.Dateregistered != null), "habits uploaded");
            var today = DateTime.Today;
            var (current, best, perfect) = Main(() =>
            {
                var history = DFAItemHistoryManager.Instance;
                // 127 sets all seven day bits, so the habit is due every day, and its registration
                // ten days back makes each of those days count.
                var habit = NewItem("habit", Unique("Habit"), dayofweek: "127");
                habit.Dateregistered = today.AddDays(-10).ToString("yyyy-MM-dd HH:mm:ss");
                // Checked today and the two days before, not three days back, then four days in a row.
                foreach (int back in new[] { 0, 1, 2, 4, 5, 6, 7 })
                {
                    history.ProcessItemChecked(habit, today.AddDays(-back), 1);
                }
                // Every other habit checked yesterday and the day before, so those days are perfect.
                var unchecked_ = new List<(DFAItemModel, DateTime)>();
                foreach (var other in DFAItemModelManager.Instance.GetItemModelList("habit"))
                {
                    foreach (var day in new[] { today.AddDays(-1), today.AddDays(-2) })
                    {
                        // Only the checks this loop adds are remembered, so they can be unchecked
                        // afterwards and other tests' habits keep their own history; the new
                        // habit's days are already checked and are left alone.
                        if (!history.IsItemChecked(other.ValidID, day))
                        {
                            unchecked_.Add((other, day));
                            history.ProcessItemChecked(other, day, 1);
                        }
                    }
                }
                // Current streak: back 0, 1 and 2 are checked and back 3 is not, so 3. Best
                // streak: back 4 to 7, so 4. Perfect days counting from yesterday: back 1 and 2
                // have every habit checked, and back 3 misses the new habit, so 2.
                var result = (history.NumHabitCurrentStreak(habit.ValidID), history.NumHabitBestStreak(habit.ValidID), history.NumPerfectDayStreak(today.AddDays(-1)));
                unchecked_.ForEach(c => history.ProcessItemChecked(c.Item1, c.Item2, 0));
                return result;
            });

            Assert.Equal(3, current);
            Assert.Equal(4, best);
            Assert.Equal(2, perfect);
        }

        [Fact]
        public void BackPopsPagesPopupsFirstAndNeverTheRoot()
        {
            AtMenu();
            string name = Unique("Dream");
            Main(() => NewItem("dream", name));
            // Adding an item through the model changes no page, so the menu is still on top.
            Assert.Equal("DFCMenuLayout", TopLayout);

            Tap("Dream");
            Assert.Equal("DFCDreamLayout", TopLayout);
            Tap(name);
            Assert.Equal("DFCDreamEditLayout", TopLayout);
            Run("back");
            Assert.Equal("DFCDreamLayout", TopLayout);

            // An open popup takes the back press and the page stays.
            Assert.Contains("DFCPurpleScrollAlertLayout", Tap("iconinfowhite"));
            Assert.DoesNotContain("DFCPurpleScrollAlertLayout", Run("back"));
            Assert.Equal("DFCDreamLayout", TopLayout);

            Run("back");
            Assert.Equal("DFCMenuLayout", TopLayout);
            // Signed in, the menu is the root: back leaves it to the phone.
            Assert.Contains("back was not handled", Run("back"));
            Assert.Equal("DFCMenuLayout", TopLayout);

            Tap("Dream");
            Tap(name);
            // PopToLayout removes every page above the menu in one call, and the menu shows its
            // content again.
            Main(() => CynenoPageManager.Instance.PopToLayout(DFCMenuLayout.Instance));
            Assert.Equal("DFCMenuLayout", TopLayout);
            Assert.Contains("Quote of the day", Screen);

            try
            {
                // The intro page lies below the menu, and PopToRoot leaves it on top.
                Main(() => CynenoPageManager.Instance.PopToRoot());
                Assert.Equal("DFCPurpleIntroLayout", TopLayout);
            }
            finally
            {
                // Back to the menu as a sign-in leaves it.
                Main(() =>
                {
                    // Runs even when the assert above fails, so the later tests still find the
                    // menu on top.
                    CynenoPageManager.Instance.Pop(DFCPurpleIntroLayout.Instance);
                    CynenoPageManager.Instance.Push(DFCMenuLayout.Instance);
                });
            }
        }

        [Fact]
        public void DeletingADreamTakesItsHabitsAndTasksOnlyWhenTheBoxIsTicked()
        {
            AtMenu();
            string name = Unique("Dream");
            // For each dream, the dream comes first and then its milestone, habit and task, all
            // linked by the dream's ValidID; the "kept" dream comes before the "all" dream, which
            // fixes the order of the Deleted arrays.
            var items = Main(() =>
            {
                var list = new List<DFAItemModel>();
                foreach (var dreamName in new[] { name + " kept", name + " all" })
                {
                    var dream = NewItem("dream", dreamName);
                    list.Add(dream);
                    list.AddRange(new[] { "milestone", "habit", "task" }.Select(type => NewItem(type, dreamName + " " + type, dream.ValidID)));
                }
                return list;
            });
            int[] Deleted() => Main(() => items.Select(i => i.Deleted).ToArray());
            Tap("Dream");

            // Swiping a row left asks for confirmation with an Also delete related option, and
            // Cancel deletes nothing.
            Run("swipe " + Find(name + " kept") + " left");
            Assert.Contains("Also delete related", Screen);
            Tap("Cancel");
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0, 0 }, Deleted());

            // Unticked: the dream and its milestones go, its habit and task stay.
            Run("swipe " + Find(name + " kept") + " left");
            Tap("Delete");
            Assert.Equal(new[] { 1, 1, 0, 0, 0, 0, 0, 0 }, Deleted());

            Run("swipe " + Find(name + " all") + " left");
            // Tapping the option's label ticks it, so the dream and its milestone, habit and task
            // all get Deleted 1.
            Tap("Also delete related");
            Tap("Delete");
            Assert.Equal(new[] { 1, 1, 0, 0, 1, 1, 1, 1 }, Deleted());
            Assert.DoesNotContain(name, Screen);
            // Deleting from the list leaves the dream list on top.
            Assert.Equal("DFCDreamLayout", TopLayout);
        }
    }
}
