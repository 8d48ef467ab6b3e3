/*
 * Forwards navigation requests (push, pop, pop to a given layout, pop to root) to the purple main
 * layout singleton, but only while the theme setting is Purple; under any other theme every
 * request is ignored. One shared instance exists, created lazily on first access because the
 * constructor is private.
 */
using Xamarin.Forms;

namespace Cyneno
{
    public class CynenoPageManager
    {
        private static CynenoPageManager _instance;
        
        /// <summary>
        /// Created on the first read and reused for every later read.
        /// </summary>
        public static CynenoPageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CynenoPageManager();
                }

                return _instance;
            }
        }

        private CynenoPageManager()
        {

        }

        public void Push(DFALayout layout)
        {
            // The theme is checked on each call, so a theme change takes effect on the next
            // navigation request.
            if (CynenoThemeSetting.Theme == CynenoThemeSetting.CynenoTheme.Purple)
            {
                CynenoPurpleMainLayout.Instance.PushLayout(layout);
            }
        }

        public void Pop(DFALayout layout)
        {
            if (CynenoThemeSetting.Theme == CynenoThemeSetting.CynenoTheme.Purple)
            {
                CynenoPurpleMainLayout.Instance.PopLayout(layout);
            }
        }

        public void PopToLayout(DFALayout layout)
        {
            if (CynenoThemeSetting.Theme == CynenoThemeSetting.CynenoTheme.Purple)
            {
                CynenoPurpleMainLayout.Instance.PopToLayout(layout);
            }
        }

        public async void PopToRoot()
        {
            if (CynenoThemeSetting.Theme == CynenoThemeSetting.CynenoTheme.Purple)
            {
                CynenoPurpleMainLayout.Instance.PopToRoot();
            }
        }
    }
}
