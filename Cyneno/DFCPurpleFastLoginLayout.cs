/*
 * Presents a titled sign-in popup with two tappable coloured frames, one per provider. Each tap
 * first raises OnCompleted so the owner can close the popup. It then forwards the same sender and
 * arguments to the matching handler on DFCPurpleLoginLayout.Instance. The popup keeps no sign-in
 * state of its own; ShowPopup only makes it visible, and the children sit at fixed offsets.
 */
using System;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Bottom popup of the landing page's "Log in": the Facebook and Google sign-ins of
    /// DFCPurpleLoginLayout, whose constructor attaches the success and failure handlers.
    /// </summary>
    public class DFCPurpleFastLoginLayout : DFALayout
    {
        public event EventHandler OnCompleted;

        private readonly Label _title;
        private readonly Label _message;
        private readonly Frame _facebookFrame;
        private readonly Frame _googleFrame;

        public DFCPurpleFastLoginLayout()
        {
            BackgroundColor = DFTheme.ColorIntroBackground;

            _title = new Label
            {
                TextColor = DFTheme.ColorIntroDarkText,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = DFCDesignLogin.Message01FontSize.Value,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Log in",
                InputTransparent = true
            };
            Children.Add(_title);

            _message = new Label
            {
                TextColor = DFTheme.ColorIntroGrayText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = DFCDesignLogin.Message02FontSize.Value,
                LineHeight = DFCDesignLogin.Message02LineHeight,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                Text = "We'll never share anything without your permission",
                InputTransparent = true
            };
            Children.Add(_message);

            _facebookFrame = CreateButton(LocalString.Signin_facebook, DFTheme.ColorFacebook, OnTapFacebook);
            _googleFrame = CreateButton(LocalString.Signin_google, DFTheme.ColorGoogle, OnTapGoogle);
        }

        /// <summary>
        /// Builds a rounded frame with a centred label and attaches the tap handler. It adds the
        /// frame to Children itself, so the constructor only keeps the returned frame for layout.
        /// The label is input-transparent so taps on the text reach the frame's recognizer.
        /// </summary>
        private Frame CreateButton(string text, Color color, EventHandler tapped)
        {
            var frame = new Frame
            {
                Padding = 0,
                HasShadow = false,
                IsClippedToBounds = true,
                BackgroundColor = color,
                CornerRadius = (float)DFCDesignLogin.SignInButtonFrameRadius.Value,
                Content = new Label
                {
                    TextColor = DFTheme.ColorLightText,
                    FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                    FontSize = DFCDesignLogin.Message02FontSize.Value,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Text = text,
                    InputTransparent = true
                }
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            frame.GestureRecognizers.Add(tap);
            Children.Add(frame);
            return frame;
        }

        public void ShowPopup()
        {
            IsVisible = true;
        }

        /// <summary>
        /// Closes the popup, then signs in through the login page's handler, so success reaches
        /// the same account saving and page switch.
        /// </summary>
        private void OnTapFacebook(object sender, EventArgs e)
        {
            // Raised before forwarding, so the owner's handlers run before the sign-in handler
            // starts.
            OnCompleted?.Invoke(this, EventArgs.Empty);
            // The sender passed on is the tapped frame of this popup, not a control of the login
            // page.
            DFCPurpleLoginLayout.Instance.OnTapFacebook(sender, e);
        }

        private void OnTapGoogle(object sender, EventArgs e)
        {
            OnCompleted?.Invoke(this, EventArgs.Empty);
            DFCPurpleLoginLayout.Instance.OnTapGoogle(sender, e);
        }

        /// <summary>
        /// Laid out in the 360x360 CynenoDesignPopup.AlertFastLogin rectangle.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // On a 360 width the title is 296 wide at y 32 to 72; the rest are 280 wide: message
            // 80 to 124, Facebook 148 to 196, Google 212 to 260.
            _title.Layout(new Rectangle(x + 32, y + 32, width - 64, 40));
            _message.Layout(new Rectangle(x + 40, y + 80, width - 80, 44));
            _facebookFrame.Layout(new Rectangle(x + 40, y + 148, width - 80, 48));
            _googleFrame.Layout(new Rectangle(x + 40, y + 212, width - 80, 48));
        }
    }
}
