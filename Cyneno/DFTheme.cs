/*
 * Defines the app's colours as static readonly values, each parsed from hex once when the class is
 * first used; the layouts read them by role. Several roles share one value: ColorDetailDark,
 * ColorIntroDarkText, ColorMenuDarkText, ColorSettingTitle and ColorStatsDetailPageTitleText are
 * all #2E2340. Each is still a separate field, so changing one role leaves the others as they are.
 */
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// The app's colours: a purple palette around the brand colour #8C4ECB.
    /// </summary>
    public static class DFTheme
    {
        /// <summary>
        /// Six-digit codes are fully opaque. The two eight-digit codes below put alpha first:
        /// #B3FFFFFF is white at 179/255, about 70% opacity, and #CC2A1B3D is at 204/255, 80%.
        /// </summary>
        public static readonly Color ColorLightText = Color.FromHex("#FFFFFF");
        public static readonly Color ColorDetailDark = Color.FromHex("#2E2340");
        public static readonly Color ColorListDarkText = Color.FromHex("#33294A");
        /// <summary>
        /// The today switch uses this for the inactive tab's text.
        /// </summary>
        public static readonly Color ColorItemLightGrayText = Color.FromHex("#A9A3B5");
        public static readonly Color ColorItemProgressBackground = Color.FromHex("#E4D9F1");

        public static readonly Color ColorDreamDetailBackground = Color.FromHex("#F7F3FC");
        public static readonly Color ColorDreamDetailMilestoneProgress = Color.FromHex("#8C4ECB");
        public static readonly Color ColorDreamDetailProgressBackground = Color.FromHex("#C7AEE6");
        public static readonly Color ColorDreamDetailProgressText = Color.FromHex("#FFFFFF");

        public static readonly Color ColorFacebook = Color.FromHex("#3B5998");
        public static readonly Color ColorGoogle = Color.FromHex("#4285F4");
        public static readonly Color ColorIntroBackground = Color.FromHex("#FFFFFF");
        public static readonly Color ColorIntroDarkText = Color.FromHex("#2E2340");
        public static readonly Color ColorIntroGrayText = Color.FromHex("#8E879B");
        public static readonly Color ColorIntroTermsAndPolicy = Color.FromHex("#8C4ECB");

        public static readonly Color ColorGoalSetOverviewBackground = Color.FromHex("#F4EEFB");
        /// <summary>
        /// Same pale value as ColorGoalSetOverviewBackground; the created-goal overlay uses it for
        /// its title text and its Done button background.
        /// </summary>
        public static readonly Color ColorOneTapBackground = Color.FromHex("#F4EEFB");

        public static readonly Color ColorMenuDarkText = Color.FromHex("#2E2340");
        /// <summary>
        /// The brand purple; the layouts also use it for the active tab and its bar, the switches'
        /// on colour and the log-out text.
        /// </summary>
        public static readonly Color ColorMenuPurpleText = Color.FromHex("#8C4ECB");
        public static readonly Color ColorMenuTodayCirclePurple = Color.FromHex("#A46EDB");
        public static readonly Color ColorMenuTodayCircleYellow = Color.FromHex("#FFC94D");
        public static readonly Color ColorQuote = Color.FromHex("#FFFFFF");
        public static readonly Color ColorQuoteAuthor = Color.FromHex("#D9C6F0");
        public static readonly Color ColorQuoteTitle = Color.FromHex("#F0E6FA");

        /// <summary>Translucent cover behind light popups.</summary>
        public static readonly Color ColorPopupBackground = Color.FromHex("#B3FFFFFF");
        /// <summary>Translucent dark cover behind dark popups.</summary>
        public static readonly Color ColorStatsBackground = Color.FromHex("#CC2A1B3D");
        /// <summary>
        /// Equal to the dark text colours above; the settings page uses it for its labels and time
        /// pickers.
        /// </summary>
        public static readonly Color ColorSettingTitle = Color.FromHex("#2E2340");

        public static readonly Color ColorStatsContentBackground = Color.FromHex("#F4EEFB");
        public static readonly Color ColorStatsDetailPageTitleText = Color.FromHex("#2E2340");
        public static readonly Color ColorStatsGrayText = Color.FromHex("#9A93A8");
        public static readonly Color ColorStatsHabitBlueText = Color.FromHex("#5B6CE0");
        public static readonly Color ColorStatsHabitCompletedBulletPoint = Color.FromHex("#8C4ECB");
        public static readonly Color ColorStatsTaskCompletedCountFrame = Color.FromHex("#EDE4F7");
    }
}
