/*
 * Purple-theme login screen, created once through Instance, that places its children by hand from
 * DFCDesignLogin rectangles. Tapping the Facebook or Google button sends an analytics event, turns
 * on the main layout's activity indicator and starts that provider's SDK login. The provider
 * managers then raise success or failure events, which the constructor wired to this class. On
 * success the handler fills a fresh DFMAuthManager account from the SDK user, awaits the app
 * manager's save-and-login step, logs out of the SDK and makes the layout transparent; on failure
 * it only logs and clears the indicator. The terms line opens the terms or privacy text in a
 * scroll dialog.
 */
using Cyneno.Localization;
using Cyneno.Modules.Auth;
using Cyneno.Modules.Utility;
using System;
using Xamarin.Auth;
using Xamarin.Forms;

namespace Cyneno
{
    public class DFCPurpleLoginLayout : DFALayout
    {
        // Singleton
        private static DFCPurpleLoginLayout _instance = null;
        /// <summary>
        /// The constructor is private, so this is the only way to get an instance; the first access
        /// runs the constructor, which also subscribes to the login managers' events.
        /// </summary>
        public static DFCPurpleLoginLayout Instance => _instance ?? (_instance = new DFCPurpleLoginLayout());

        private readonly Label _message01; // newcomer message
        private readonly Label _message02; // no share
        private readonly Label _signInFacebook;
        private readonly Image _signInFacebookShadow;
        private readonly Label _signInGoogle;
        private readonly Image _signInGoogleShadow;
        private readonly Frame _signInFacebookFrame;
        private readonly Frame _signInGoogleFrame;
        private readonly Label _termsAndPolicy;
        private readonly FormattedString _formattedString;
        private readonly Span _prefixSpan;
        private readonly Span _termsSpan;
        private readonly Span _andSpan;
        private readonly Span _policySpan;
        
        /// <summary>
        /// Private, so Instance is the only caller; sets the intro background, then builds each
        /// control and adds it in drawing order.
        /// </summary>
        DFCPurpleLoginLayout()
        {
            BackgroundColor = DFTheme.ColorIntroBackground;
            
            // These two messages use hard-coded text, while the sign-in button labels come from
            // LocalString.
            _message01 = new Label()
            {
                BackgroundColor = Color.Transparent,
                TextColor = DFTheme.ColorIntroDarkText,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = DFCDesignLogin.Message01FontSize.Value,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End,
                Text = "Create an account to sync your plans across all devices",
                LineHeight = DFCDesignLogin.Message01LineHeight
            };
            Children.Add(_message01);

            _message02 = new Label()
            {
                BackgroundColor = Color.Transparent,
                TextColor = DFTheme.ColorIntroGrayText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = DFCDesignLogin.Message02FontSize.Value,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                Text = "We'll never share anything without your permission",
                LineHeight = DFCDesignLogin.Message02LineHeight
            };
            Children.Add(_message02);

            // Each shadow image is added just before its button frame, so the frame, added later,
            // is drawn on top of it; both get their own rectangles in LayoutChildren.
            _signInFacebookShadow = new Image {
                Source = "loginbuttonshadow",
                Aspect = Aspect.Fill
            };
            Children.Add(_signInFacebookShadow);

            _signInFacebook = new Label
            {
                BackgroundColor = Color.Transparent,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = DFTheme.ColorLightText,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = DFCDesignLogin.Message02FontSize.Value,
                Text = LocalString.Signin_facebook
            };
            // Zero padding lets the label take the frame's full area, and clipping to bounds keeps
            // the content inside the rounded corners set by CornerRadius.
            _signInFacebookFrame = new Frame
            {
                Padding = 0,
                HasShadow = false,
                IsClippedToBounds = true,
                BackgroundColor = DFTheme.ColorFacebook,
                Content = _signInFacebook,
                CornerRadius = (float)DFCDesignLogin.SignInButtonFrameRadius.Value
            };
            Children.Add(_signInFacebookFrame);

            // For Facebook the tap recognizer sits on the frame, so a tap anywhere in the rounded
            // button starts the login.
            var facebookTap = new TapGestureRecognizer();
            facebookTap.Tapped += OnTapFacebook;
            _signInFacebookFrame.GestureRecognizers.Add(facebookTap);

            _signInGoogleShadow = new Image {
                Source = "loginbuttonshadow",
                Aspect = Aspect.Fill
            };
            Children.Add(_signInGoogleShadow);

            _signInGoogle = new Label
            {
                BackgroundColor = Color.Transparent,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = DFTheme.ColorLightText,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = DFCDesignLogin.Message02FontSize.Value,
                Text = LocalString.Signin_google
            };
            _signInGoogleFrame = new Frame
            {
                Padding = 0,
                HasShadow = false,
                IsClippedToBounds = true,
                BackgroundColor = DFTheme.ColorGoogle,
                Content = _signInGoogle,
                CornerRadius = (float)DFCDesignLogin.SignInButtonFrameRadius.Value
            };
            Children.Add(_signInGoogleFrame);

            // For Google the recognizer is attached to the inner label rather than to the frame,
            // so the tap registers on the label's area.
            var googleTap = new TapGestureRecognizer();
            googleTap.Tapped += OnTapGoogle;
            _signInGoogle.GestureRecognizers.Add(googleTap);

            // The four spans combine into "By continuing, you accept the", a line break, then
            // "Terms of Use and Privacy Policy"; only the two link spans get their own color and a
            // tap recognizer, so tapping the prefix or " and " does nothing.
            _formattedString = new FormattedString();
            _prefixSpan = new Span()
            {
                BackgroundColor = Color.Transparent,
                TextColor = DFTheme.ColorIntroGrayText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = DFCDesignLogin.TermsAndPolicyFontSize.Value,
                Text = "By continuing, you accept the\n",
                LineHeight = DFCDesignLogin.TermsAndPolicyLineHeight
            };
            _formattedString.Spans.Add(_prefixSpan);
            _termsSpan = new Span
            {
                BackgroundColor = Color.Transparent,
                TextColor = DFTheme.ColorIntroTermsAndPolicy,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = DFCDesignLogin.TermsAndPolicyFontSize.Value,
                Text = "Terms of Use",
            };
            var onTermsOfUseTap = new TapGestureRecognizer();
            onTermsOfUseTap.Tapped += OnTermsOfUse;
            _termsSpan.GestureRecognizers.Add(onTermsOfUseTap);
            _formattedString.Spans.Add(_termsSpan);

            _andSpan = new Span()
            {
                BackgroundColor = Color.Transparent,
                TextColor = DFTheme.ColorIntroGrayText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = DFCDesignLogin.TermsAndPolicyFontSize.Value,
                Text = " and "
            };
            _formattedString.Spans.Add(_andSpan);

            _policySpan = new Span
            {
                BackgroundColor = Color.Transparent,
                TextColor = DFTheme.ColorIntroTermsAndPolicy,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = DFCDesignLogin.TermsAndPolicyFontSize.Value,
                Text = "Privacy Policy",
            };
            _formattedString.Spans.Add(_policySpan);
            var onPrivacyPolicyTap = new TapGestureRecognizer();
            onPrivacyPolicyTap.Tapped += OnPrivacyPolicy;
            _policySpan.GestureRecognizers.Add(onPrivacyPolicyTap);

            // Font, color and size all come from the spans, so the label itself only sets
            // alignment and background.
            _termsAndPolicy = new Label()
            {
                BackgroundColor = Color.Transparent,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                FormattedText = _formattedString,
            };
            Children.Add(_termsAndPolicy);

            // 이벤트 핸들러 추가
            MivitraFacebookManager.Instance.OnLoginSuccess += OnFacebookSuccess;
            // The constructor runs once, so each of these four handlers is attached once; the
            // login calls' results are not read, and each outcome arrives through these events
            // instead.
            MivitraFacebookManager.Instance.OnLoginFailed += OnFacebookFailed;
            MivitraGoogleManager.Instance.OnLoginSuccess += OnGoogleSuccess;
            MivitraGoogleManager.Instance.OnLoginFailed += OnGoogleFailed;
        }
        
        private void OnTermsOfUse(object sender, EventArgs e)
        {
            // Shows the terms as formatted text in a scrollable dialog owned by the purple main
            // layout singleton; the privacy handler below does the same with the privacy text.
            CynenoPurpleMainLayout.Instance.DisplayScrollDialogWithFormattedText(DFCStringService.TermsOfUseFormattedString);

        }

        private void OnPrivacyPolicy(object sender, EventArgs e)
        {
            CynenoPurpleMainLayout.Instance.DisplayScrollDialogWithFormattedText(DFCStringService.PrivacyPolicyFormattedString);
        }
        
        /// <summary>
        /// Called by Xamarin.Forms with the layout's content area; each child is placed in a
        /// rectangle that its DFCDesignLogin entry computes from that area via
        /// RectangleInLayoutFromMiddle, so positions follow the layout's bounds. The frames are
        /// positioned, not the labels inside them, which the frames fill.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _message01.Layout(DFCDesignLogin.Message01.RectangleInLayoutFromMiddle(x, y, width, height));
            _message02.Layout(DFCDesignLogin.Message02.RectangleInLayoutFromMiddle(x, y, width, height));
            _signInFacebookShadow.Layout(DFCDesignLogin.SignInFacebookShadow.RectangleInLayoutFromMiddle(x, y, width, height));
            _signInFacebookFrame.Layout(DFCDesignLogin.SignInFacebook.RectangleInLayoutFromMiddle(x, y, width, height));
            _signInGoogleShadow.Layout(DFCDesignLogin.SignInGoogleShadow.RectangleInLayoutFromMiddle(x, y, width, height));
            _signInGoogleFrame.Layout(DFCDesignLogin.SignInGoogle.RectangleInLayoutFromMiddle(x, y, width, height));
            _termsAndPolicy.Layout(DFCDesignLogin.TermsAndPolicyButton.RectangleInLayoutFromMiddle(x, y, width, height));
        }

        public void OnTapFacebook(object sender, EventArgs e)
        {
            // Logs the start of the attempt and shows the indicator before starting the SDK login;
            // the indicator is cleared in OnFacebookFailed, not here.
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_start_login_fb");
            CynenoPurpleMainLayout.Instance.SetActivityIndicator(true);
            MivitraFacebookManager.Instance.FacebookLogin();
        }
        
        public void OnTapGoogle(object sender, EventArgs e)
        {
            // Same sequence as the Facebook tap, with the Google event name and manager.
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_start_login_gl");
            CynenoPurpleMainLayout.Instance.SetActivityIndicator(true);
            MivitraGoogleManager.Instance.GoogleLogin();
        }
        
        /// <summary>
        /// Facebook SDK에서 보내온 데이타를 이용하여 기존의 로그인 방식을 따라 가능
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnFacebookSuccess(object sender, EventArgs e)
        {
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_status_login_fb_ok");
            // A new Account replaces any previous one, so no field from an earlier login carries
            // over; its properties dictionary is then filled with the provider type and the SDK
            // user's email, name, picture and id.
            DFMAuthManager.Instance.DFMAccount = new Account();
            DFMAuthManager.Instance.DFMAccount.Properties["Type"] = "facebook";
            DFMAuthManager.Instance.DFMAccount.Properties["Email"] = MivitraFacebookManager.Instance.FacebookUser.Email;
            DFMAuthManager.Instance.DFMAccount.Properties["Name"] = MivitraFacebookManager.Instance.FacebookUser.Name;
            DFMAuthManager.Instance.DFMAccount.Properties["PictureUrl"] = MivitraFacebookManager.Instance.FacebookUser.Picture;
            DFMAuthManager.Instance.DFMAccount.Properties["Ssoid"] = MivitraFacebookManager.Instance.FacebookUser.Id;
            // The SDK session is logged out only after the save-and-login step has finished, and
            // only then does the screen become transparent.
            await DFNAppManager.Instance.SaveAccountAndTryNormalLogin();

            MivitraFacebookManager.Instance.FacebookLogout();

            // Opacity 0 hides the screen without removing it from the tree or changing its layout.
            Opacity = 0;
        }
        
        /// <summary>
        /// Facebook Login에 실패한 경우
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFacebookFailed(object sender, EventArgs e)
        {
            // Only the analytics event and the indicator change; the account held by
            // DFMAuthManager is left as it was.
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_status_login_fb_fail");
            CynenoPurpleMainLayout.Instance.SetActivityIndicator(false);
        }

        /// <summary>
        /// Google SDK에서 보내온 데이타를 이용하여 기존의 로그인 방식을 따라 가능
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnGoogleSuccess(object sender, EventArgs e)
        {
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_status_login_gl_ok");
            DFMAuthManager.Instance.DFMAccount = new Account();
            DFMAuthManager.Instance.DFMAccount.Properties["Type"] = "google";
            DFMAuthManager.Instance.DFMAccount.Properties["Email"] = MivitraGoogleManager.Instance.GoogleUser.Email;
            DFMAuthManager.Instance.DFMAccount.Properties["Name"] = MivitraGoogleManager.Instance.GoogleUser.Name;
            // Unlike the Facebook handler, the picture value is converted with ToString before it
            // is stored, since the account properties hold strings.
            DFMAuthManager.Instance.DFMAccount.Properties["PictureUrl"] = MivitraGoogleManager.Instance.GoogleUser.Picture.ToString();
            DFMAuthManager.Instance.DFMAccount.Properties["Ssoid"] = MivitraGoogleManager.Instance.GoogleUser.Id;
            await DFNAppManager.Instance.SaveAccountAndTryNormalLogin();

            // Logs out of the Google SDK only after the app-level login step has finished, in the
            // same order as the Facebook flow.
            MivitraGoogleManager.Instance.GoogleLogout();

            Opacity = 0;
        }
        
        /// <summary>
        /// Google Login에 실패한 경우
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGoogleFailed(object sender, EventArgs e)
        {
            DFNFirebaseAnalyticsManager.Instance.SendEvent("df_status_login_gl_fail");
            // Same as the Facebook failure path: send the failure event and hide the indicator.
            CynenoPurpleMainLayout.Instance.SetActivityIndicator(false);
        }
    }
}
