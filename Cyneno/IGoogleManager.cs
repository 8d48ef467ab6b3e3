using System;

namespace Cyneno
{
    /// <summary>
    /// Platform service (DependencyService): Google sign-in. Login calls back with the user, or
    /// with null on failure or cancel.
    /// </summary>
    public interface IGoogleManager
    {
        void Login(Action<GoogleUser, string> onLoginComplete);

        void Logout();
    }
}
