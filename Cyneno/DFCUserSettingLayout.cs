/*
 * Builds a settings page: a titled header over a background image, with the settings contents
 * inside a scroll view. One lazily created instance is shared, and each appearance logs an
 * analytics event and notifies the contents. Layout gives the background the full bounds and the
 * scroll view the area below a configured offset.
 */
using Xamarin.Forms;

using Cyneno.Localization;

namespace Cyneno
{
    public class DFCUserSettingLayout : DFCNavigationLayout
    {
        private static DFCUserSettingLayout _instance;
        public static DFCUserSettingLayout Instance
        {
            get
            {
                // Created on first access and reused afterwards.
                return _instance ?? (_instance = new DFCUserSettingLayout());
            }
        }

        ScrollView UserSettingScroll { get; }

        DFCUserSettingContentsLayout UserSettingContentsLayout { get; set; }

        public override void OnAppearing()
        {
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_view_setting");

            // The contents are notified before the base page handles the appearance.
            UserSettingContentsLayout.OnAppearing();
            base.OnAppearing();
        }

        public DFCUserSettingLayout()
        {
            this.SetTitle(LocalString.Settings_text);
            this.SetTitleColor(DFTheme.ColorSettingTitle);
            this.SetTitleFontSize(CynenoDesignSetting.SettingTitleFontSize.Value);
            this.SetBackButtonColorGray(true);

            this.BackgroundImage.Source = "menubg";
            this.BackgroundColor = Color.Transparent;

            UserSettingContentsLayout = new DFCUserSettingContentsLayout();

            UserSettingScroll = new ScrollView()
            {
                Content = UserSettingContentsLayout
            };
            this.Children.Add(UserSettingScroll);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            this.SetBackgroundImageRectangle(new Rectangle(x, y, width, height));

            // The offset moves the top down and shrinks the height by the same amount, so the
            // bottom stays at y + height. For example, height 800 with offset 100 gives a scroll
            // view 700 high, starting 100 down.
            UserSettingScroll.Layout(
                new Rectangle(
                    x,
                    y + CynenoDesignSetting.ScrollStartY.Value,
                    width,
                    height - CynenoDesignSetting.ScrollStartY.Value
                )
            );


            base.LayoutChildren(x, y, width, height);
        }
    }
}
