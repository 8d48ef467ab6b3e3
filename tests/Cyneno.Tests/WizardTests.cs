using Cyneno.Modules.Auth;
using Cyneno.Modules.Data;
using Newtonsoft.Json.Linq;
using Xunit;
using static Cyneno.Tests.AppDriver;

namespace Cyneno.Tests
{
    /// <summary>
    /// The one-tap wizard: browse the goal sets, create one, and its limits (J28-J29). The goal sets are the
    /// server stand-in's samples.json.
    /// </summary>
    public class WizardTests
    {
        /// <summary>From the menu's wand to the goal-set list, past the intro that shows while no wizard dream exists.</summary>
        private static void OpenWizard()
        {
            AtMenu();
            bool noWizardDream = Main(() => DFAItemHistoryManager.Instance.NumOneTapDreamTotal()) == 0;
            Tap("menuonetapwizardbutton");
            WaitFor("Save an emergency fund");
            Assert.Equal(noWizardDream, Screen.Contains("Dream big."));
            if (noWizardDream)
            {
                Tap("Next");
            }
        }

        private static List<DFAItemModel> Dreams() => Main(() => DFAItemModelManager.Instance.GetItemModelList("dream"));

        [Fact]
        public void CategoryTabShowsOnlyThatCategorysGoalSets()
        {
            OpenWizard();
            Tap("LEARNING");
            Assert.Contains("Learn to speak Spanish", Screen);
            Assert.DoesNotContain("Run a half marathon", Screen);
            Assert.DoesNotContain("Save an emergency fund", Screen);

            Tap("ALL");
            Assert.Contains("Run a half marathon", Screen);
            Assert.Contains("Learn to speak Spanish", Screen);
        }

        [Fact]
        public void AddToMyPlanCreatesTheDreamWithItsMilestonesHabitsAndTasksAndUploadsThem()
        {
            OpenWizard();
            var before = Dreams();
            Tap("Learn to speak Spanish");
            WaitFor("Finish a beginner course");
            // The progress bar shows only while a goal set is being created.
            Assert.DoesNotContain("onetapaddbuttonprogress", Screen);
            Tap("Add to my plan");
            WaitFor("DFCWizardCreatedLayout");
            Tap("Button: Done");
            Assert.Equal("DFCMenuLayout", TopLayout);

            var dream = Assert.Single(Dreams().Except(before));
            Assert.Equal(("Learn to speak Spanish", "wizard", "Learning"), Main(() => (dream.Description, dream.Origin, dream.AbsoluteCategory)));
            // The template is due 180 days after it was registered; the new dream 180 days from today.
            Assert.Equal(DateTime.Today.AddDays(180).ToString("yyyy-MM-dd 23:59:59"), dream.Due);
            var children = Main(() => DFAItemModelManager.Instance.GetItemModelListByIditem(dream.ValidID));
            var expected = new[]
            {
                "habit Practise Spanish for 20 minutes", "milestone Finish a beginner course", "task Sign up for a language course"
            };
            Assert.Equal(expected, children.Select(c => c.Type + " " + c.Description).OrderBy(s => s));
            Assert.All(children, c => Assert.Equal("wizard", c.Origin));
            // Habits and tasks take the dream's category in place of their templates' "General".
            Assert.Equal(new[] { "Learning", "Learning" }, Main(() => children.Where(c => c.Type != "milestone").Select(c => c.AbsoluteCategory).ToArray()));

            // Children upload once the dream has its server id.
            for (int i = 0; i < 5 && Main(() => children.Append(dream).Any(item => item.TemporaryID)); i++)
            {
                SyncNow();
            }
            var server = JArray.Parse(ServerPost(DFMAuthConstants.ItemSelect));
            Assert.Equal("wizard", (string)Assert.Single(server, o => (string)o["id"] == dream.Id)["origin"]);
            Assert.Equal(expected, server.Where(o => (string)o["iditem"] == dream.Id)
                .Select(o => o["type"] + " " + o["description"]).OrderBy(s => s));
        }

        [Fact]
        public void PastTheWizardLimitsADialogSaysSoAndNothingIsCreated()
        {
            OpenWizard();
            Tap("Save an emergency fund");
            WaitFor("Add to my plan");
            var goalSet = Main(() => (DFMDataWizardItemViewModel)DFCGoalSetOverviewLayout.Instance.BindingContext);
            var history = DFAItemHistoryManager.Instance;
            var before = Dreams();
            try
            {
                // The app's own create path, as the button takes it, up to the current limit.
                Main(() =>
                {
                    for (int i = history.NumOneTapDreamToDo(); i < DFConstants.MaximumCurrentWizardCount; i++)
                    {
                        DFDWizardItemManager.Instance.AddWizardItem(goalSet);
                    }
                });
                AssertTapCreatesNothing("up to " + DFConstants.MaximumCurrentWizardCount + " slots excluding achieved dreams");

                // Achieved wizard dreams free their slots but still count towards the total.
                Main(() =>
                {
                    while (history.NumOneTapDreamTotal() < DFConstants.MaximumTotalWizardCount)
                    {
                        Dreams().Except(before).ToList().ForEach(d => d.Accomplished = 1);
                        DFDWizardItemManager.Instance.AddWizardItem(goalSet);
                    }
                });
                AssertTapCreatesNothing("up to " + DFConstants.MaximumTotalWizardCount + " total dreams");
            }
            finally
            {
                Main(() =>
                {
                    var added = Dreams().Except(before).ToList();
                    added.SelectMany(d => DFAItemModelManager.Instance.GetItemModelListByIditem(d.ValidID)).Concat(added)
                        .ToList().ForEach(item => item.Deleted = 1);
                    DFAItemModelManager.Instance.SyncViewModels();
                });
            }
        }

        private static void AssertTapCreatesNothing(string dialog)
        {
            var dreams = Dreams().Count;
            Tap("Add to my plan");
            WaitFor(dialog);
            Run("wait 2");
            Assert.Equal(dreams, Dreams().Count);
            Assert.DoesNotContain("DFCWizardCreatedLayout", Screen);
            Tap("Button: Done");
        }
    }
}
