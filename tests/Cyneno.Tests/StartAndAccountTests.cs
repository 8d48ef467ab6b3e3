/*
 * Checks start-up, the guide, sign-in, sign-out, settings and app life cycle, both in the shared
 * app and in separate HostProcess instances started on their own data folders. SignedOut puts the
 * shared app on the landing page. Phone.Options.Email then chooses the user that the next social
 * sign-in returns, or cancels it when null. The multi-client tests copy or reuse the shared app's
 * stored account and user, so they depend on the shared app being signed in first, which AtMenu
 * ensures.
 */
using Cyneno.Modules.Auth;
using Cyneno.Modules.NotificationTest;
using Xunit;
using static Cyneno.Tests.AppDriver;

namespace Cyneno.Tests
{
    /// <summary>
    /// Start, the guide, sign-in and sign-out, the menu, reminders and a second client (J1-J9, J34, J35).
    /// </summary>
    public class StartAndAccountTests
    {
        /// <summary>
        /// Logs out from the menu and waits for the landing page, so each test starts signed out.
        /// </summary>
        private static void SignedOut()
        {
            AtMenu();
            Main(() => DFNAppManager.Instance.Logout());
            WaitFor("Get started");
        }

        private static string NewFolder()
        {
            // A fresh folder per call, so a second host shares no stored data with the app unless
            // files are copied in.
            var folder = Path.Combine(CynenoFixture.DataFolder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void GuideGoesOnToSignInOrBackToLanding()
        {
            SignedOut();
            Tap("Get started");
            // Back from the guide's first page returns to the landing page, where there is no
            // Skip.
            Run("back");
            Assert.DoesNotContain("Skip", Screen);
            Tap("Get started");
            // Three Next taps pass the guide's pages and reach the login page, which also has no
            // Skip.
            Tap("Next");
            Tap("Next");
            Tap("Next");
            WaitFor("Continue with Facebook");
            Assert.DoesNotContain("Skip", Screen);

            // Back on the login page shows the guide's last page again.
            Run("back");
            Assert.Contains("DFCPurpleGuideLayout", Screen);
        }

        [Fact]
        public void SignInWithFacebookOpensTheMenu()
        {
            SignedOut();
            Phone.Options.Email = "facebook.user@example.com";
            SignIn("Continue with Facebook");
            Assert.Contains("Test User", Screen);
            Assert.Equal("facebook", DFMAuthManager.Instance.DFMAccount.Properties["Type"]);
        }

        [Fact]
        public void SignInWithGoogleAndACancelledOne()
        {
            SignedOut();
            Tap("Get started");
            Tap("Skip");
            // With no email the sign-in is cancelled, so the login page stays and the menu does
            // not open.
            Phone.Options.Email = null;
            Tap("Continue with Google");
            Assert.Contains("Continue with Google", Screen);
            Assert.DoesNotContain("Quote of the day", Screen);

            Phone.Options.Email = "google.user@example.com";
            Tap("Continue with Google");
            WaitFor("Quote of the day");
            Assert.Equal("google", DFMAuthManager.Instance.DFMAccount.Properties["Type"]);
            Assert.Equal("google.user@example.com", DFMAuthManager.Instance.DFMUser.Email);
        }

        [Fact]
        public void FastSignInFromTheLandingPage()
        {
            SignedOut();
            Phone.Options.Email = "fast.user@example.com";
            Tap("Log in");
            Tap("Continue with Google");
            WaitFor("Quote of the day");
            Assert.Equal("fast.user@example.com", DFMAuthManager.Instance.DFMUser.Email);
        }

        [Fact]
        public void TermsAndPrivacyOpenTheirTexts()
        {
            SignedOut();
            Tap("Get started");
            Tap("Skip");
            Tap("Span: Terms of Use");
            Assert.Contains("DFCPurpleScrollAlertLayout", Screen);
            // Closes the first text before opening the second, so the second check sees a new
            // popup.
            Main(() => CynenoPopupLayout.Instance.ClosePopup());
            Tap("Span: Privacy Policy");
            Assert.Contains("DFCPurpleScrollAlertLayout", Screen);
        }

        [Fact]
        public void AStartWithoutAnAccountShowsTheLandingPageAndOneWithItSignsInQuickly()
        {
            using (var fresh = new HostProcess(NewFolder(), "new.user@example.com"))
            {
                // A host with an empty folder has no stored account and shows the landing page.
                Assert.Contains("Get started", fresh.Screen);
            }

            AtMenu();
            var folder = NewFolder();
            Directory.CreateDirectory(Path.Combine(folder, "Documents"));
            // Copies only the stored accounts file. The new host must then sign in straight away
            // as the shared app's user.
            File.Copy(Path.Combine(CynenoFixture.DataFolder, "Documents", "accounts.json"), Path.Combine(folder, "Documents", "accounts.json"));
            using (var again = new HostProcess(folder, null))
            {
                Assert.Contains("Quote of the day", again.Screen);
                Assert.Contains(DFMAuthManager.Instance.DFMUser.Name, again.Screen);
                Assert.DoesNotContain("Get started", again.Screen);
            }
        }

        [Fact]
        public void ItemsMadeOnOneClientReachAnotherSignedInToTheSameAccount()
        {
            AtMenu();
            string task = "Shared task " + Guid.NewGuid().ToString("N")[..6];
            Tap("Task");
            Type("What do you want to do?", task);
            // Uploads the task before the second client signs in.
            SyncNow();

            using var other = new HostProcess(NewFolder(), DFMAuthManager.Instance.DFMUser.Email);
            other.Tap("Get started");
            other.Tap("Skip");
            // Uses the same provider as the shared app, with the same email, so both clients sign
            // in to one account.
            other.Tap(DFMAuthManager.Instance.DFMAccount.Properties["Type"] == "google" ? "Continue with Google" : "Continue with Facebook");
            other.Tap("Task");
            Assert.Contains(task, other.Screen);
        }

        [Fact]
        public void RemindersAreSavedAndComeBackAtTheNextSignIn()
        {
            SignedOut();
            Phone.Options.Email = "reminder.user@example.com";
            SignIn("Continue with Facebook");
            // Opens the settings, the same way the sign-out test does.
            Tap("https://");
            WaitFor("Daily progress reminder");
            Toggle("Switch: off");
            Pick("TimePicker: 22:00", "21:30");
            // Turning the reminder on and moving it from 22:00 to 21:30 schedules notification 201
            // at that time.
            Assert.Contains("notification 201 daily at 21:30", Run("notifications"));

            // Another user has the default reminders; the first gets its own back.
            Phone.Options.Email = "other.reminder.user@example.com";
            SignedOut();
            SignIn("Continue with Facebook");
            // A different user gets none of the first user's reminder settings.
            Assert.DoesNotContain("notification 201", Run("notifications"));

            Phone.Options.Email = "reminder.user@example.com";
            SignedOut();
            SignIn("Continue with Facebook");
            // Signing in again as the first user brings back the saved 21:30 reminder.
            Assert.Contains("notification 201 daily at 21:30", Run("notifications"));
        }

        [Fact]
        public void SleepAndResumeAreReportedAndResumeRefreshesThePage()
        {
            AtMenu();
            Tap("Task");
            string task = "Made while asleep " + Guid.NewGuid().ToString("N")[..6];
            Run("sleep");
            // The item is added directly through the manager while the app sleeps, so the page
            // cannot have shown it yet.
            Main(() => DFAItemModelManager.Instance.AddItem(new DFAItemModel
            {
                Idowner = DFMAuthManager.Instance.DFMUser.Id, TempID = DFUtility.GetTempID(), TemporaryID = true,
                Type = "task", Description = task, Category = "General"
            }));
            Assert.DoesNotContain(task, Screen);
            Run("resume");
            // Resume refreshes the page, so the task appears, and both life-cycle events are
            // logged.
            Assert.Contains(task, Screen);
            Assert.Contains(Cyneno.Host.HostLog.Lines, l => l == "analytics: df_app_sleep");
            Assert.Contains(Cyneno.Host.HostLog.Lines, l => l == "analytics: df_app_resume");
        }

        [Fact]
        public void SignOutFromTheSettingsGoesBackToTheLandingPage()
        {
            AtMenu();
            Tap("https://");
            Tap("Log out");
            // The second "Log out" confirms the first.
            Tap("Log out");
            WaitFor("Get started");
            Assert.Null(DFMAuthManager.Instance.DFMAccount);
            // Sign-out clears every scheduled notification and removes the access token from the
            // stored accounts file.
            Assert.Empty(DFNotifier.Current.Requests);
            Assert.DoesNotContain("access_token", File.ReadAllText(Path.Combine(CynenoFixture.DataFolder, "Documents", "accounts.json")));
        }
    }
}
