// Stand-in for the phone platform: the Facebook sign-in, answering with the host's --name/--email user.
using System;
using Xamarin.Forms;

namespace Cyneno.Host
{
    public class HostFacebookManager : IFacebookManager
    {
        private readonly HostOptions _options;

        public HostFacebookManager(HostOptions options)
        {
            _options = options;
        }

        public void Login(Action<FacebookUser, string> onLoginComplete)
        {
            var email = _options.Email;
            var id = CynenoHost.UserId(email);
            var user = email == null ? null : new FacebookUser
            {
                Id = id,
                Email = email,
                Name = _options.Name,
                Picture = "https://pictures.example/facebook/" + id + ".jpg"
            };
            HostLog.Write("facebook sign-in: " + (email ?? "cancelled"));
            Device.BeginInvokeOnMainThread(() => onLoginComplete(user, user == null ? "cancelled" : null));
        }

        /// <summary>
        /// The stand-in keeps no session: the next Login signs the options' user in again.
        /// </summary>
        public void Logout()
        {
            HostLog.Write("facebook sign-out");
        }
    }
}
