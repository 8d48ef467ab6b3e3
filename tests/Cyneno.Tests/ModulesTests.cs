/*
 * Calls the auth and data modules directly, without the screen, and checks their rules against the
 * running server. Every test starts with CynenoFixture.Ensure. Because xUnit builds a new instance
 * per test, the app's account and user are captured before each test and restored in Dispose.
 * Tests that sign in through SignInAsync replace the shared DFMAuthManager state. Tests that set
 * the static DFMDataBaseManager cache put its IsInitialized flag back so that later loads go to
 * the data stores again.
 */
using Cyneno.Modules.Auth;
using Cyneno.Modules.Data;
using Xamarin.Auth;
using Xunit;

namespace Cyneno.Tests
{
    /// <summary>
    /// The modules' own rules and their jobs against the server stand-in.
    /// </summary>
    public class ModulesTests : IDisposable
    {
        // The app's own user, put back after each test so that the app's tests go on as that user.
        private readonly Account _appAccount = DFMAuthManager.Instance.DFMAccount;
        /// <summary>
        /// Captured when xUnit constructs the class for a test, before the test changes the shared
        /// manager.
        /// </summary>
        private readonly DFMAuthUser _appUser = DFMAuthManager.Instance.DFMUser;

        public ModulesTests()
        {
            CynenoFixture.Ensure();
        }

        /// <summary>
        /// xUnit calls this after every test, so the signed-in app user is always restored even
        /// when a test fails.
        /// </summary>
        public void Dispose()
        {
            DFMAuthManager.Instance.DFMAccount = _appAccount;
            DFMAuthManager.Instance.DFMUser = _appUser;
            // The store is rewritten only when the app account had a token. Deleting first leaves
            // that account as the only one stored for the app.
            if (_appAccount?.Properties.ContainsKey("access_token") == true)
            {
                DFMAuthAccountStore.DeleteAccountsAsync(DFMAuthConstants.AppNameCyneno).Wait();
                DFMAuthAccountStore.SaveAsync(_appAccount, DFMAuthConstants.AppNameCyneno).Wait();
            }
        }

        /// <summary>
        /// The property keys are those the auth manager reads for a social sign-in. The ssoid also
        /// forms the email, so each test user differs.
        /// </summary>
        private static Account NewSocialAccount(string ssoid)
        {
            return new Account
            {
                Properties =
                {
                    ["Type"] = "google", ["Email"] = ssoid + "@example.com", ["Name"] = "Module Tester",
                    ["PictureUrl"] = "https://example.com/p.png", ["Ssoid"] = ssoid
                }
            };
        }

        private static async Task SignInAsync(string ssoid)
        {
            DFMAuthManager.Instance.DFMAccount = NewSocialAccount(ssoid);
            // Sign-in must succeed before a test relies on DFMUser.
            Assert.True(await DFMAuthManager.Instance.ProcessLoginAndGetAccessToken());
        }

        [Fact]
        public async Task LocalStoreReplacesByIdAndDeletes()
        {
            var store = DFMDataExampleDataStoreLocal.Instance;
            await store.SaveItemAsync(new DFMDataExampleModel { Id = "x1", Description = "first", Type = "dream", Tag = "Travel" });
            // The same Id is saved twice, so the second save must replace the first rather than
            // add a row.
            await store.SaveItemAsync(new DFMDataExampleModel { Id = "x1", Description = "second", Type = "dream", Tag = "Travel" });

            Assert.Equal("second", (await store.GetItemAsync("x1")).Description);
            // Only one "x1" row is listed for that type and tag.
            Assert.Single(await store.GetItemsAsync("dream", "Travel"), m => m.Id == "x1");

            // Deleting returns the number of rows removed, here 1, and the row can no longer be
            // read.
            Assert.Equal(1, await store.DeleteItemAsync(new DFMDataExampleModel { Id = "x1" }));
            Assert.Null(await store.GetItemAsync("x1"));
        }

        [Fact]
        public async Task QuoteOfTheDayIsTheFirstWithThatPriority()
        {
            // No local rows and no account, so no sync replaces the list under test.
            await DFMDataQuoteManagerV2.Instance.ClearQuote();
            DFMAuthManager.Instance.DFMAccount = null;
            // Marks the shared cache as already loaded, so GetQuote works on the three rows set
            // below.
            DFMDataBaseManager<DFMDataQuoteViewModel>.IsInitialized = true;
            DFMDataBaseManager<DFMDataQuoteViewModel>.ViewModels = new List<DFMDataQuoteViewModel>
            {
                new DFMDataQuoteViewModel { Id = "a", Priority = 3 },
                new DFMDataQuoteViewModel { Id = "b", Priority = 1 },
                new DFMDataQuoteViewModel { Id = "c", Priority = 3 },
            };

            // Priority 3 matches "a" and "c", and the first in list order wins. No row has
            // priority 7, so the result is null.
            Assert.Equal("a", (await DFMDataQuoteManagerV2.Instance.GetQuote(3)).Id);
            Assert.Null(await DFMDataQuoteManagerV2.Instance.GetQuote(7));
            // Resets the static flag so later tests load the cache again.
            DFMDataBaseManager<DFMDataQuoteViewModel>.IsInitialized = false;
        }

        [Fact]
        public void TodayQuotePriorityCountsWholeDaysSinceRegistration()
        {
            var auth = DFMAuthManager.Instance;
            auth.DFMAccount = new Account();
            // 2.7 days ago counts as 2 whole days. The text uses the UTC clock in the format the
            // manager parses.
            auth.DFMUser = new DFMAuthUser { DateRegistered = DateTime.UtcNow.AddDays(-2.7).ToString("yyyy-MM-dd HH:mm:ss") };
            Assert.Equal(2, auth.GetTodayQuotePriority());

            auth.DFMUser.DateRegistered = DateTime.UtcNow.AddDays(3).ToString("yyyy-MM-dd HH:mm:ss");
            // A registration in the future gives 0, not a negative count.
            Assert.Equal(0, auth.GetTodayQuotePriority());

            auth.DFMUser.DateRegistered = "not a date";
            // Text that does not parse as a date gives -1.
            Assert.Equal(-1, auth.GetTodayQuotePriority());
        }

        [Fact]
        public async Task SignInChecksTheTokenAndFindsTheStoredAccount()
        {
            await SignInAsync("module-1");
            string id = DFMAuthManager.Instance.DFMUser.Id;
            Assert.NotNull(id);
            // The token received at sign-in must pass the server's check.
            Assert.True(await DFMAuthManager.Instance.CheckToken());

            DFMAuthManager.Instance.DFMAccount = null;
            // With no account in memory, FindAccount reloads the stored one, and the user it
            // yields has the same id and email.
            Assert.True(await DFMAuthManager.Instance.FindAccount());
            Assert.Equal(id, DFMAuthManager.Instance.DFMUser.Id);
            Assert.Equal("module-1@example.com", DFMAuthManager.Instance.DFMUser.Email);

            // Signing in again as the same user gives the same server id.
            await SignInAsync("module-1");
            Assert.Equal(id, DFMAuthManager.Instance.DFMUser.Id);
        }

        [Fact]
        public async Task RequestsWithoutTheRightCredentialsFail()
        {
            DFMAuthManager.Instance.DFMAccount = new Account();
            // An account with no properties fails the token check. The wizard lists are still
            // fetched, so they need no credentials.
            Assert.False(await DFMAuthManager.Instance.CheckToken());
            Assert.NotNull(await DFMDataWizardItemDataStoreRemote.Instance.GetItemsAsync());
            Assert.NotNull(await DFMDataWizardItemTagDataStoreRemote.Instance.GetItemsAsync());

            string root = DFMAuthConstants.APIRoot;
            // A second server with a different client secret refuses this app's sign-in. APIRoot
            // is restored in finally so later tests reach the first server.
            DFMAuthConstants.APIRoot = CynenoFixture.StartServer("--clientsecret", "another-secret");
            try
            {
                DFMAuthManager.Instance.DFMAccount = NewSocialAccount("module-2");
                Assert.False(await DFMAuthManager.Instance.ProcessLoginAndGetAccessToken());
                // A refused request gives no items, not those of an earlier request.
                Assert.Null(await DFMDataWizardItemDataStoreRemote.Instance.GetItemsAsync());
                Assert.Null(await DFMDataWizardItemTagDataStoreRemote.Instance.GetItemsAsync());
            }
            finally
            {
                DFMAuthConstants.APIRoot = root;
            }
        }

        [Fact]
        public async Task QuotesComeFromTheServerAndAreKeptLocally()
        {
            await SignInAsync("module-3");
            // Clears both the cache flag and the local quotes, so the quote must be fetched from
            // the server.
            DFMDataBaseManager<DFMDataQuoteViewModel>.IsInitialized = false;
            await DFMDataQuoteManagerV2.Instance.ClearQuote();

            var quote = await DFMDataQuoteManagerV2.Instance.GetQuote(DFMAuthManager.Instance.GetTodayQuotePriority());
            Assert.Equal("A journey of a thousand miles begins with a single step.", quote.Description);

            // Local rows arrive in the background. This polls up to 50 times at 100 ms, about 5
            // seconds, for all ten.
            for (int i = 0; i < 50 && (await DFMDataQuoteDataStoreLocal.Instance.GetItemsAsync()).Count < 10; i++)
                await Task.Delay(100);
            Assert.Equal(10, (await DFMDataQuoteDataStoreLocal.Instance.GetItemsAsync()).Count);

            var last = (await DFMDataQuoteDataStoreRemote.Instance.GetItemsAsync()).Last();
            // Fetching by id returns the same quote as the list.
            Assert.Equal(last.Description, (await DFMDataQuoteDataStoreRemote.Instance.GetItemAsync(last.Id)).Description);
        }

        [Fact]
        public async Task ExamplesComeByTypeAndTag()
        {
            await SignInAsync("module-4");
            var examples = await DFMDataExampleManager.Instance.GetViewModelsByTypeAndTagAsync("habit", "Learning");
            // Examples come in server order, and every one carries the tag asked for.
            Assert.Equal(new[] { "Read for 30 minutes", "Practise a new word" }, examples.Select(e => e.Description));
            Assert.All(examples, e => Assert.Equal("Learning", e.Tag));

            // Once the rows are kept locally, the list handed out stays as it is when the background refresh comes in.
            for (int i = 0; i < 50 && (await DFMDataExampleDataStoreLocal.Instance.GetItemsAsync("habit", "Learning")).Count < 2; i++)
                await Task.Delay(100);
            var shown = await DFMDataExampleManager.Instance.GetViewModelsByTypeAndTagAsync("habit", "Learning");
            var before = shown.ToList();
            // Waits up to about 5 seconds while the cache still holds the same list with the same
            // contents. It stops once a refresh swaps the list.
            for (int i = 0; i < 50 && shown == DFMDataBaseManager<DFMDataExampleViewModel>.ViewModels && shown.SequenceEqual(before); i++)
                await Task.Delay(100);
            // The list already handed out must keep its contents, so a refresh has to replace the
            // cache, not change the list in place.
            Assert.Equal(before, shown);
        }

        [Fact]
        public async Task WizardItemsComeWithTheirCategories()
        {
            // No sign-in is needed for the wizard items.
            var items = await DFMDataWizardItemManagerV2.Instance.GetViewModelsAsync();
            var dream = items.Single(i => i.Description == "Learn to speak Spanish");
            Assert.Equal("Learning", dream.Category);
            // A habit item points at the dream through Iditem, which links the two.
            Assert.Contains(items, i => i.Iditem == dream.Id && i.Type == "habit");
        }
    }
}
