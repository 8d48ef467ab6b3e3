// Stand-in for the phone platform: the Google sign-in, answering with the host's --name/--email user.
using System;
using Xamarin.Forms;

namespace Cyneno.Host
{
    public class HostGoogleManager : IGoogleManager
    {
        private readonly HostOptions _options;

        public HostGoogleManager(HostOptions options)
        {
            _options = options;
        }

        public void Login(Action<GoogleUser, string> onLoginComplete)
        {
            var email = _options.Email;
            var id = CynenoHost.UserId(email);
            var user = email == null ? null : new GoogleUser
            {
                Id = id,
                Email = email,
                Name = _options.Name,
                Picture = new Uri("https://pictures.example/google/" + id + ".jpg")
            };
            HostLog.Write("google sign-in: " + (email ?? "cancelled"));
            Device.BeginInvokeOnMainThread(() => onLoginComplete(user, user == null ? "cancelled" : null));
        }

        /// <summary>
        /// The stand-in keeps no session: the next Login signs the options' user in again.
        /// </summary>
        public void Logout()
        {
            HostLog.Write("google sign-out");
        }
    }
}
