using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Page with a background image, a centred title and a back button that pops the page.
    /// Subclasses place their own children and then call base.LayoutChildren.
    /// </summary>
    public class DFCNavigationLayout : DFALayout, IPressBackButton
    {
        public Image BackgroundImage { get; }

        protected readonly DFCImageButton _backButton;
        private readonly Label _titleLabel;
        private Rectangle? _backgroundImageRectangle;

        public DFCNavigationLayout()
        {
            BackgroundImage = new Image
            {
                Aspect = Aspect.AspectFill,
                InputTransparent = true
            };
            // Added first so everything else draws over it.
            Children.Add(BackgroundImage);

            _titleLabel = new Label
            {
                FontFamily = DFUtility.GetFontFamilyBold(),
                FontSize = CynenoDesignItemDetail.DetailCommonEditTitleFontSize.Value,
                TextColor = DFTheme.ColorLightText,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                InputTransparent = true
            };
            Children.Add(_titleLabel);

            _backButton = new DFCImageButton
            {
                Source = "commonbackbuttonwhite",
                Padding = new Thickness(CynenoDesignItemDetail.BackButtonPaddingLeft.Value,
                    CynenoDesignItemDetail.BackButtonPaddingTop.Value,
                    CynenoDesignItemDetail.BackButtonPaddingRight.Value,
                    CynenoDesignItemDetail.BackButtonPaddingBottom.Value)
            };
            _backButton.Clicked += (s, e) => PressBackButton();
            Children.Add(_backButton);
        }

        public void SetBackgroundImageRectangle(Rectangle rect)
        {
            _backgroundImageRectangle = rect;
            BackgroundImage.Layout(rect);
        }

        public void SetTitle(string title)
        {
            _titleLabel.Text = title;
        }

        public void SetTitleColor(Color color)
        {
            _titleLabel.TextColor = color;
        }

        public void SetTitleFontSize(double size)
        {
            _titleLabel.FontSize = size;
        }

        public void SetTitleFontFamily(string fontFamily)
        {
            _titleLabel.FontFamily = fontFamily;
        }

        public void SetBackButtonColorGray(bool gray)
        {
            _backButton.Source = gray ? "commonbackbuttongray" : "commonbackbuttonwhite";
        }

        /// <summary>
        /// Pops this page. Subclasses override it to confirm or leave a mode first.
        /// </summary>
        public virtual bool PressBackButton()
        {
            CynenoPageManager.Instance.Pop(this);
            return true;
        }

        /// <summary>
        /// The back button sits at the detail pages' back-button place and the title spans the
        /// width between it and its mirror on the right.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (_backgroundImageRectangle == null)
            {
                BackgroundImage.Layout(new Rectangle(x, y, width, height));
            }

            var back = CynenoDesignItemDetail.BackButton;
            _backButton.Layout(back.RectangleInLayout(x, y));
            var side = back.X + back.Width;
            _titleLabel.Layout(new Rectangle(x + side, y + back.Y, width - side * 2, back.Height));
        }
    }
}
