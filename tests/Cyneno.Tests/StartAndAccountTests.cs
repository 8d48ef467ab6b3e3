using Cyneno.Modules.Auth;
using Xunit;
using static Cyneno.Tests.AppDriver;

namespace Cyneno.Tests
{
    /// <summary>
    /// Start, the guide, sign-in and sign-out, reminders (J1-J8, J34).
    /// </summary>
    public class StartAndAccountTests
    {
        private static void SignedOut()
        {
            AtMenu();
            Main(() => DFNAppManager.Instance.Logout());
            WaitFor("Get started");
        }

        [Fact]
        public void SignInWithFacebookFromTheLoginPageOpensTheMenu()
        {
            SignedOut();
            Phone.Options.Email = "facebook.user@example.com";
            SignIn("Continue with Facebook");
            Assert.Contains("Test User", Screen);
            Assert.Equal("facebook", DFMAuthManager.Instance.DFMAccount.Properties["Type"]);
        }
    }
}
