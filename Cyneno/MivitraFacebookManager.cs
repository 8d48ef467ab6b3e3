/*
 * Wraps the platform login service, resolved through DependencyService, behind one shared instance
 * that is created on first use. FacebookLogin hands the service a private callback. When the
 * service reports back, a non-null user is stored and OnLoginSuccess is raised with that user as
 * sender. Otherwise OnLoginFailed is raised.
 */
using System;
using Xamarin.Forms;
namespace Cyneno
{
    public class MivitraFacebookManager
    {
        //singleton
        private static MivitraFacebookManager _instance;

        public static MivitraFacebookManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MivitraFacebookManager();
                }

                return _instance;
            }
        }

        public EventHandler OnLoginSuccess { get; set; }
        public EventHandler OnLoginFailed { get; set; }

        
        public FacebookUser FacebookUser { get; set; }

        private MivitraFacebookManager()
        {

        }

        public void FacebookLogin()
        {   
            DependencyService.Get<IFacebookManager>().Login(OnLoginComplete);
        }

        public void FacebookLogout()
        {
            DependencyService.Get<IFacebookManager>().Logout();
        }

        private void OnLoginComplete(FacebookUser facebookUser, string message)
        {
            if (facebookUser != null)
            {
                this.FacebookUser = facebookUser;
                OnLoginSuccess?.Invoke(this.FacebookUser, null);
            }
            else
            {
                // The service's message is dropped: failure handlers get null sender and args, and
                // FacebookUser keeps any earlier value.
                OnLoginFailed?.Invoke(null, null);
            }
        }
            
    }
}
