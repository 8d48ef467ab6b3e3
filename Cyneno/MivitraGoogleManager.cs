/*
 * Mirrors the Facebook manager for the Google login service, which is resolved through
 * DependencyService on each call. GoogleLogin passes OnLoginComplete as the callback. A returned
 * user is saved in GoogleUser before OnLoginSuccess fires with it as sender, so handlers can read
 * it either way.
 */
using System;
using Xamarin.Forms;

namespace Cyneno
{
    public class MivitraGoogleManager
    {
        //singleton
        private static MivitraGoogleManager _instance;

        public static MivitraGoogleManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MivitraGoogleManager();
                }

                return _instance;
            }
        }

        public EventHandler OnLoginSuccess { get; set; }
        public EventHandler OnLoginFailed { get; set; }

        public GoogleUser GoogleUser { get; set; }

        private MivitraGoogleManager()
        {

        }

        public void GoogleLogin()
        {
            DependencyService.Get<IGoogleManager>().Login(OnLoginComplete);
        }

        public void GoogleLogout()
        {
            DependencyService.Get<IGoogleManager>().Logout();
        }

        private void OnLoginComplete(GoogleUser googleUser, string message)
        {
            if (googleUser != null)
            {
                this.GoogleUser = googleUser;
                OnLoginSuccess?.Invoke(this.GoogleUser, null);

            }
            else
            {
                // A null user means failure; the message string is not forwarded, and GoogleUser
                // keeps its earlier value.
                OnLoginFailed?.Invoke(null, null);
            }
        }
    }
}
