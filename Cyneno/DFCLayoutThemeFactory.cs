/*
 * Hands out one shared landing layout and one shared guide layout, each built on its getter's
 * first call in the variant that matches CynenoSetting.IsVioletTheme and then cached for the rest
 * of the process.
 */
using Xamarin.Forms;

namespace Cyneno
{
    public class DFCLayoutThemeFactory
    {
        // Singleton
        private static DFCLayoutThemeFactory _instance;
        public static DFCLayoutThemeFactory Instance => _instance ?? (_instance = new DFCLayoutThemeFactory());

        private DFCLandingLayout _landingLayout;
        private DFCGuideLayout _guideLayout;

        public DFCLandingLayout GetLandingLayout()
        {
            // The theme flag is read only here, on first use; later calls return the cached layout
            // even if the setting has changed since.
            if (_landingLayout == null)
            {
                if (CynenoSetting.IsVioletTheme)
                {
                    _landingLayout = new DFCVioletLandingLayout();
                }
                else
                {
                    _landingLayout = new DFCPurpleLandingLayout();
                }
            }

            return _landingLayout;
        }

        public DFCGuideLayout GetGuideLayout()
        {
            // Same pattern as the landing layout: violet selects the simple violet guide, anything
            // else the purple one.
            if (_guideLayout == null)
            {
                if (CynenoSetting.IsVioletTheme)
                {
                    _guideLayout = new DFCSimpleVioletGuideLayout();
                }
                else
                {
                    _guideLayout = new DFCPurpleGuideLayout();
                }
            }

            return _guideLayout;
        }
    }
}
