/*
 * Fills in the page-specific parts of a guide that inherits its paging from DFCGuideLayout: a
 * picture, a text, one dot per page, and Next and Skip links. ShowPage swaps the picture and text
 * for the requested index and updates the dots and Skip. The base's page count comes from Texts.
 * Next and Skip carry tap recognizers wired to OnTapNext and OnTapSkip. The picture and text are
 * placed by fractions of the height, the dots and links at fixed offsets from the bottom.
 */
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Purple guide: three pages of picture and Intro text, page dots, "Next" and "Skip".
    /// </summary>
    public class DFCPurpleGuideLayout : DFCGuideLayout
    {
        /// <summary>
        /// ShowPage indexes Images and Texts together, so the two arrays must stay the same length;
        /// PageCount and the number of dots follow Texts.
        /// </summary>
        private static readonly string[] Images = { "intro01", "intro02", "intro03" };
        /// <summary>
        /// Filled once, when the class is first used.
        /// </summary>
        private static readonly string[] Texts = { LocalString.Intro_01_01, LocalString.Intro_01_02, LocalString.Intro_01_03 };

        private readonly Image _image;
        private readonly Label _text;
        private readonly BoxView[] _dots;
        private readonly Label _next;
        private readonly Label _skip;

        protected override int PageCount => Texts.Length;

        public DFCPurpleGuideLayout()
        {
            BackgroundColor = DFTheme.ColorIntroBackground;

            _image = new Image
            {
                Aspect = Aspect.AspectFit,
                InputTransparent = true
            };
            Children.Add(_image);

            _text = new Label
            {
                TextColor = DFTheme.ColorIntroDarkText,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = DFCDesignLogin.Message01FontSize.Value,
                LineHeight = DFCDesignLogin.Message01LineHeight,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                InputTransparent = true
            };
            Children.Add(_text);

            // One dot per text; the same dots serve every page and only their opacity changes.
            _dots = new BoxView[Texts.Length];
            for (int i = 0; i < _dots.Length; i++)
            {
                _dots[i] = new BoxView
                {
                    Color = DFTheme.ColorMenuPurpleText,
                    CornerRadius = 4,
                    InputTransparent = true
                };
                Children.Add(_dots[i]);
            }

            _next = new Label
            {
                TextColor = DFTheme.ColorIntroTermsAndPolicy,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = DFCDesignLogin.Message02FontSize.Value,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                Text = LocalString.Intro_01_Next
            };
            var nextTap = new TapGestureRecognizer();
            nextTap.Tapped += OnTapNext;
            _next.GestureRecognizers.Add(nextTap);
            Children.Add(_next);

            _skip = new Label
            {
                TextColor = DFTheme.ColorIntroGrayText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = DFCDesignLogin.Message02FontSize.Value,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Text = LocalString.Intro_Jump_To_Login
            };
            var skipTap = new TapGestureRecognizer();
            skipTap.Tapped += OnTapSkip;
            _skip.GestureRecognizers.Add(skipTap);
            Children.Add(_skip);
        }

        /// <summary>
        /// The current page's dot is full, the others faint; the last page has no "Skip".
        /// </summary>
        protected override void ShowPage(int index)
        {
            // index must lie in 0..PageCount - 1, or both array reads go out of range.
            _image.Source = Images[index];
            _text.Text = Texts[index];
            for (int i = 0; i < _dots.Length; i++)
            {
                _dots[i].Opacity = i == index ? 1.0 : 0.3;
            }
            // With three pages, Skip shows on indexes 0 and 1 and hides on 2, leaving only Next.
            _skip.IsVisible = index < PageCount - 1;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _image.Layout(new Rectangle(x + 40, y + height * 0.1, width - 80, height * 0.45));
            _text.Layout(new Rectangle(x + 32, y + height * 0.6, width - 64, 100));

            // Dots are 8 wide on a 16 step, so the row is n * 16 - 8 wide. Three dots make 40,
            // which on a 360 width starts at x + 160, giving dots at 160, 176 and 192.
            double dotsX = x + (width - (_dots.Length * 16 - 8)) * 0.5;
            for (int i = 0; i < _dots.Length; i++)
            {
                _dots[i].Layout(new Rectangle(dotsX + i * 16, y + height - 90, 8, 8));
            }

            // Skip sits bottom left and Next bottom right, both 120 by 44 with a 24 side margin,
            // just below the dot row.
            _skip.Layout(new Rectangle(x + 24, y + height - 64, 120, 44));
            _next.Layout(new Rectangle(x + width - 144, y + height - 64, 120, 44));
        }
    }
}
