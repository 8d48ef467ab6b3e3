using System.Text.RegularExpressions;
using Xunit;
using static Cyneno.Tests.AppDriver;

namespace Cyneno.Tests
{
    /// <summary>
    /// The stats page and its three detail pages (J30-J33), after a new every-day habit is checked on Today for
    /// today and for the same weekday a week ago, and a new task is completed.
    /// </summary>
    public class StatsTests
    {
        private static readonly DateTime WeekAgo = DateTime.Today.AddDays(-7);

        /// <summary>The weekday's place in the stats week strips, Monday first.</summary>
        private static readonly int Weekday = -DFCStatsUtility.GetDayOfWeekOffset(DateTime.Today);

        /// <summary>Taps the check button of the row showing the text.</summary>
        private static void Check(string text)
        {
            var lines = Screen.Split('\n');
            int i = Array.FindIndex(lines, l => l.Contains(text));
            Assert.True(i > 0, "no \"" + text + "\" on the screen:\n" + string.Join("\n", lines));
            Run("tap " + Regex.Match(lines[i - 1], @"^\s*\[(\d+)\] DFCImageButton: itemcheck").Groups[1].Value);
        }

        /// <summary>Adds the habit (every day) and the task, and checks them as the user does.</summary>
        private static void CheckHabitOnTwoDaysAndCompleteTask(string habit, string task)
        {
            Tap("Habit");
            Tap("habitaddicon");
            Type("What do you want to do?", habit);
            for (int i = 0; i < 7; i++)
            {
                Toggle("CheckBox: off");
            }
            Tap("Save");

            AtMenu();
            Tap("Task");
            Type("What do you want to do?", task);
            Check(task);

            AtMenu();
            Tap("menutodaygradient");
            Tap("Habit {tap}");
            Check(habit);
            Pick("DatePicker", WeekAgo.ToString("yyyy-MM-dd"));
            Check(habit);
            AtMenu();
        }

        private static string[] Lines => Screen.Split('\n').Select(l => l.Trim()).ToArray();

        /// <summary>The lines after the first one that reads line.</summary>
        private static string[] LinesAfter(string line, int count)
        {
            var lines = Lines;
            return lines.Skip(Array.IndexOf(lines, line) + 1).Take(count).ToArray();
        }

        [Fact]
        public void StatsPageCountsTheCheckedHabitsAndTheCompletedTask()
        {
            AtMenu();
            var id = Guid.NewGuid().ToString("N")[..6];
            var history = DFAItemHistoryManager.Instance;
            var weekStart = DateTime.Today.AddDays(-Weekday);
            var (habits, done, tasks, thisWeek) = Main(() => (history.NumHabitAllTimeCompletion(), history.NumTaskCompleted(),
                history.NumTask(), history.NumTaskCompleted(weekStart, weekStart.AddDays(6))));

            CheckHabitOnTwoDaysAndCompleteTask("Habit " + id, "Task " + id);
            Tap("menustatsbutton");

            Assert.Contains($"Label: Habits completed  {habits + 2}", Lines);
            Assert.Equal($"Label: {done + 1} / {tasks + 1} ({Math.Round((done + 1) * 100.0 / (tasks + 1))}%)",
                LinesAfter("Label: Tasks completed", 1)[0]);
            Assert.Equal(new[] { $"Label: {weekStart:MMM d} - {weekStart.AddDays(6):MMM d}", $"Label: {thisWeek + 1}" },
                LinesAfter("DFCStatsTaskWeekSummeryItemLayout", 2));
        }

        [Fact]
        public void DetailPagesListTheHabitByDayTheTaskByWeekAndTheHabitsWeek()
        {
            AtMenu();
            var id = Guid.NewGuid().ToString("N")[..6];
            var days = Main(() => DFAItemHistoryManager.Instance.GetTodayHistoriesForStats(7));
            CheckHabitOnTwoDaysAndCompleteTask("Habit " + id, "Task " + id);
            // The completed-tasks page lists tasks that have their server id.
            SyncNow();
            Tap("menustatsbutton");

            Tap("Habit progress");
            WaitFor("Habit " + id);
            // Each day's header counts the checked habits of the scheduled ones, the new habit among both.
            foreach (var (day, group) in new[] { (DateTime.Today, days[0]), (WeekAgo, days[7]) })
            {
                Assert.Contains($"Label: {group.CheckedCount + 1}  /  {group.Count + 1}", LinesAfter($"Label: {day:ddd, MMM d}", 4));
            }
            Assert.Contains($"Label: {days[1].CheckedCount}  /  {days[1].Count + 1}", LinesAfter($"Label: {DateTime.Today.AddDays(-1):ddd, MMM d}", 4));

            Run("back");
            Tap("Tasks completed");
            var weekStart = DateTime.Today.AddDays(-Weekday);
            var screen = Screen;
            Assert.InRange(screen.IndexOf("Task " + id), screen.IndexOf($"{weekStart:MMM d} - "), screen.IndexOf($"{weekStart.AddDays(-7):MMM d} - "));
            Assert.Equal($"Label: {DateTime.Today:MMM d}", LinesAfter("Label: Task " + id, 1)[0]);

            Run("back");
            Tap("Weekly habit status");
            // This week: unchecked before today, checked today, nothing yet after it; a week ago: checked only that day.
            var marks = new string('○', Weekday) + "✓" + new string('·', 6 - Weekday);
            Assert.Equal(new[] { "Label: Streak 1 / Best 1" }.Concat(marks.Select(m => "Label: " + m)), LinesAfter("Label: Habit " + id, 8));
            Tap("‹");
            marks = new string('○', Weekday) + "✓" + new string('○', 6 - Weekday);
            Assert.Equal(marks.Select(m => "Label: " + m), LinesAfter("Label: Habit " + id, 8).Skip(1));
        }
    }
}
