/*
 * Places a back button, a one-line category label and a wrapping title label on a background that
 * fills the whole header. OnMeasure and LayoutChildren use the same arithmetic. The text starts
 * below the back button's design rectangle and is inset by the horizontal margin on both sides. A
 * tap on the back button is passed on as TapBackButton, with this header as sender.
 */
using System;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Header of the goal-set overview: back button, the goal set's category and title (bound to
    /// the DFMDataWizardItemViewModel), on a background with rounded bottom corners.
    /// </summary>
    public class DFCGoalSetOverViewHeaderLayout : DFALayout
    {
        private readonly BoxView _background;
        private readonly DFCImageButton _backButton;
        private readonly Label _categoryLabel;
        private readonly Label _titleLabel;

        public event EventHandler TapBackButton;

        public DFCGoalSetOverViewHeaderLayout()
        {
            _background = new BoxView
            {
                BackgroundColor = DFTheme.ColorOneTapBackground,
                CornerRadius = new CornerRadius(0, 0, CynenoDesignOverview.DetailOverviewHeaderCornerRadius.Value, CynenoDesignOverview.DetailOverviewHeaderCornerRadius.Value)
            };
            Children.Add(_background);

            _backButton = new DFCImageButton
            {
                Source = "commonbackbuttonwhite",
                Padding = new Thickness(CynenoDesignItemDetail.BackButtonPaddingLeft.Value,
                    CynenoDesignItemDetail.BackButtonPaddingTop.Value,
                    CynenoDesignItemDetail.BackButtonPaddingRight.Value,
                    CynenoDesignItemDetail.BackButtonPaddingBottom.Value)
            };
            // The sender is the header, not the button.
            _backButton.Clicked += (sender, e) => TapBackButton?.Invoke(this, EventArgs.Empty);
            Children.Add(_backButton);

            _categoryLabel = new Label
            {
                TextColor = DFTheme.ColorLightText,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = CynenoDesignOneTap.CategoryLabelFontSize.Value,
                MaxLines = 1
            };
            _categoryLabel.SetBinding(Label.TextProperty, "Category");
            Children.Add(_categoryLabel);

            _titleLabel = new Label
            {
                TextColor = Color.White,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = CynenoDesignItemDetail.DetailCommonEditTitleFontSize.Value,
                LineHeight = CynenoDesignItemDetail.DetailCommonEditTitleTextLineHeight
            };
            _titleLabel.SetBinding(Label.TextProperty, "Description");
            Children.Add(_titleLabel);
        }

        /// <summary>
        /// Example: width 360 with a horizontal margin of 24 leaves 312 for text.
        /// </summary>
        private double TextWidth(double width) => width - CynenoDesignOverview.DetailOverviewMarginHorizontal.Value * 2;

        /// <summary>
        /// Tall enough for the back button, the category row, the wrapped title and the rounded
        /// bottom edge.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var back = CynenoDesignItemDetail.BackButton;
            // Example: back Y 8 and height 40, category 20, title 56, vertical margin 16 and
            // corner radius 24 give 8 + 40 + 20 + 56 + 16 + 24 = 164.
            var height = back.Y + back.Height
                + _categoryLabel.Measure(TextWidth(widthConstraint), heightConstraint).Request.Height
                + _titleLabel.Measure(TextWidth(widthConstraint), heightConstraint).Request.Height
                + CynenoDesignOverview.DetailOverviewMarginVertical.Value
                + CynenoDesignOverview.DetailOverviewHeaderCornerRadius.Value;
            // The width constraint is requested unchanged as the header's width.
            return new SizeRequest(new Size(widthConstraint, height));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var back = CynenoDesignItemDetail.BackButton;
            var left = x + CynenoDesignOverview.DetailOverviewMarginHorizontal.Value;
            // Text starts right under the back button. The vertical margin and corner radius
            // counted in OnMeasure end up as space below the title.
            var top = y + back.Y + back.Height;
            _background.Layout(new Rectangle(x, y, width, height));
            _backButton.Layout(back.RectangleInLayout(x, y));

            // The labels are measured again at the actual width, so the title wraps at the width
            // it is laid out with.
            var categoryHeight = _categoryLabel.Measure(TextWidth(width), height).Request.Height;
            _categoryLabel.Layout(new Rectangle(left, top, TextWidth(width), categoryHeight));
            _titleLabel.Layout(new Rectangle(left, top + categoryHeight, TextWidth(width),
                _titleLabel.Measure(TextWidth(width), height).Request.Height));
        }
    }
}
