using System;

namespace Cyneno
{
    /// <summary>
    /// Base of the theme landing pages. DFCPurpleIntroLayout fades it in and listens to the two
    /// buttons: next starts the guide, login opens the fast sign-in popup.
    /// </summary>
    public class DFCLandingLayout : DFALayout
    {
        public event EventHandler OnNextButton;
        public event EventHandler OnLoginButton;

        protected void OnTapNext(object sender, EventArgs e)
        {
            OnNextButton?.Invoke(this, e);
        }

        protected void OnTapLogin(object sender, EventArgs e)
        {
            OnLoginButton?.Invoke(this, e);
        }
    }
}
