using System;

namespace Cyneno
{
    /// <summary>
    /// Platform service (DependencyService): Facebook sign-in. Login calls back with the user, or
    /// with null on failure or cancel.
    /// </summary>
    public interface IFacebookManager
    {
        void Login(Action<FacebookUser, string> onLoginComplete);

        void Logout();
    }
}
