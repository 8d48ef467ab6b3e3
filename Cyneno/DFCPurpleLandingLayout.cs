/*
 * Shows the purple landing screen: the landing picture, a title, a message, a rounded "Get
 * started" button and a "Log in" link, all created once in the constructor and placed by hand in
 * LayoutChildren. Taps on the button frame go to OnTapNext, and taps on the link go to OnTapLogin.
 * The picture and the text are placed at fractions of the height, counted from the top. The two
 * controls sit at fixed distances from the bottom, so they keep their size on every screen height.
 */
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Purple landing page: the app's name over the landing picture, "Get started" (the guide) and
    /// "Log in" (fast sign-in).
    /// </summary>
    public class DFCPurpleLandingLayout : DFCLandingLayout
    {
        private readonly Image _landingImage;
        private readonly Label _title;
        private readonly Label _message;
        private readonly Frame _nextFrame;
        private readonly Label _login;

        public DFCPurpleLandingLayout()
        {
            BackgroundColor = DFTheme.ColorIntroBackground;

            // The picture, title and message are InputTransparent, so they never take a tap
            // themselves.
            _landingImage = new Image
            {
                Source = "landingimage",
                Aspect = Aspect.AspectFit,
                InputTransparent = true
            };
            Children.Add(_landingImage);

            _title = new Label
            {
                TextColor = DFTheme.ColorIntroDarkText,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = 32,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = LocalString.String1,
                InputTransparent = true
            };
            Children.Add(_title);

            _message = new Label
            {
                TextColor = DFTheme.ColorIntroGrayText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = DFCDesignLogin.Message02FontSize.Value,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                Text = LocalString.Intro_01_01,
                InputTransparent = true
            };
            Children.Add(_message);

            // With Padding 0 the label fills the whole frame, and IsClippedToBounds keeps the
            // purple background inside the rounded corners.
            _nextFrame = new Frame
            {
                Padding = 0,
                HasShadow = false,
                IsClippedToBounds = true,
                BackgroundColor = DFTheme.ColorMenuPurpleText,
                CornerRadius = (float)DFCDesignLogin.SignInButtonFrameRadius.Value,
                Content = new Label
                {
                    TextColor = DFTheme.ColorLightText,
                    FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                    FontSize = DFCDesignLogin.Message02FontSize.Value,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Text = "Get started",
                    InputTransparent = true
                }
            };
            var nextTap = new TapGestureRecognizer();
            nextTap.Tapped += OnTapNext;
            _nextFrame.GestureRecognizers.Add(nextTap);
            Children.Add(_nextFrame);

            // Unlike the other labels, this one is not InputTransparent, because it carries its
            // own tap recognizer.
            _login = new Label
            {
                TextColor = DFTheme.ColorIntroTermsAndPolicy,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = DFCDesignLogin.Message02FontSize.Value,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Log in"
            };
            var loginTap = new TapGestureRecognizer();
            loginTap.Tapped += OnTapLogin;
            _login.GestureRecognizers.Add(loginTap);
            Children.Add(_login);
        }

        /// <summary>
        /// Picture and title from the top on the 360-wide canvas, the buttons from the bottom.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // With height 640, the picture runs from y + 76.8 to y + 320 (0.12 to 0.50 of the
            // height). The title starts at y + 332.8 and is 48 high. The message starts 52 lower,
            // at y + 384.8, which leaves a 4-unit gap below the title.
            _landingImage.Layout(new Rectangle(x + 40, y + height * 0.12, width - 80, height * 0.38));
            _title.Layout(new Rectangle(x + 32, y + height * 0.52, width - 64, 48));
            _message.Layout(new Rectangle(x + 32, y + height * 0.52 + 52, width - 64, 44));
            // The button spans height - 140 to height - 92. The link spans height - 80 to height -
            // 36, so a 12-unit gap separates them.
            _nextFrame.Layout(new Rectangle(x + 40, y + height - 140, width - 80, 48));
            _login.Layout(new Rectangle(x + 40, y + height - 80, width - 80, 44));
        }
    }
}
