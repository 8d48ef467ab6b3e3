/*
 * Draws the header above each group of completed habits: a date on the left and a pill showing how
 * many habits were checked out of the total. The date comes from the bound Text, while the counts
 * are read straight from the binding context when it is a DFCHabitsCompletedHistoryGroup. Only a
 * Text change triggers DFAUpdate, so the counts are refreshed at the same moment as the date. The
 * pill is a rounded frame holding a gradient image, with the two-span count label laid over it in
 * the same rectangle.
 */
using System;
using Cyneno.ThemePurple;
using Xamarin.Forms;

namespace Cyneno
{
    public class DFCHabitsCompletedGroupHeaderLayout : DFALayout
    {
        private readonly Label _dateLabel;
        private readonly Label _habitCountLabel;
        private readonly Image _habitCountImage;
        private readonly Frame _habitCountImageFrame;

        /// <summary>
        /// One formatted string with two spans lets the checked number and the total take separate
        /// colours inside a single centred label.
        /// </summary>
        private readonly FormattedString _habitCountFormattedString;
        private readonly Span _checkedCountSpan;
        private readonly Span _totalCountSpan;

        public string Text
        {
            get => (string) GetValue(TextProperty);
        }

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(DFCHabitsCompletedGroupHeaderLayout), null,
                propertyChanged: DFABindablePropertyChanged);

        private static void DFABindablePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as DFALayout;
            view?.DFAUpdate();
        }

        public DFCHabitsCompletedGroupHeaderLayout()
        {
            BackgroundColor = Color.Transparent;

            _dateLabel = new Label
            {
                TextColor = DFTheme.ColorStatsDetailPageTitleText,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderDateLabelFontSize.Value,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                MaxLines = 1,
            };
            Children.Add(_dateLabel);

            _checkedCountSpan = new Span
            {
                TextColor = DFTheme.ColorStatsHabitBlueText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabelFontSize.Value,
                CharacterSpacing = CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabelLetterSpacing
            };
            _totalCountSpan = new Span
            {
                TextColor = DFTheme.ColorStatsGrayText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabelFontSize.Value,
                CharacterSpacing = CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabelLetterSpacing
            };

            _habitCountFormattedString = new FormattedString
            {
                Spans = {_checkedCountSpan, _totalCountSpan}
            };

            _habitCountImage = new Image
            {
                Aspect = Aspect.Fill,
                Source = "statshabitcompletedcountgradient"
            };

            // A corner radius of half the pill height rounds its ends, and IsClippedToBounds trims
            // the gradient image to those rounded corners.
            _habitCountImageFrame = new Frame
            {
                BackgroundColor = DFTheme.ColorStatsTaskCompletedCountFrame,
                HasShadow = false,
                Padding = 0,
                CornerRadius = (float) (CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabel.Height * 0.5),
                Content = _habitCountImage,
                IsClippedToBounds = true
            };
            Children.Add(_habitCountImageFrame);

            // Added after the frame so it is drawn on top of the gradient. The label sets no font
            // of its own because every visible character comes from the spans.
            _habitCountLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                MaxLines = 1,
                FormattedText = _habitCountFormattedString
            };
            Children.Add(_habitCountLabel);

            SetBinding(TextProperty, new Binding("Text"));
        }

        public override void DFAUpdate()
        {
            _dateLabel.Text = Text;

            // When the context is not a habit group, the spans are left untouched, so a reused
            // header keeps whatever counts it showed before.
            if (BindingContext is DFCHabitsCompletedHistoryGroup groupToBind)
            {
                _checkedCountSpan.Text = $"{groupToBind.CheckedCount}";
                // The total span carries its own separator, so with 3 of 5 checked the label reads
                // 3 followed by '  /  5'.
                _totalCountSpan.Text = $"  /  {groupToBind.Count}";

                // There are three states. With none checked, both numbers are grey and there is no
                // gradient. With all checked, both are white over the gradient. Anything in
                // between shows the checked number in blue and the total in grey. An empty group
                // with CheckedCount 0 matches this first test before the equality test, so it is
                // shown grey rather than complete.
                if (groupToBind.CheckedCount == 0)
                {
                    _checkedCountSpan.TextColor = DFTheme.ColorStatsGrayText;
                    _totalCountSpan.TextColor = DFTheme.ColorStatsGrayText;

                    _habitCountImage.IsVisible = false;
                }
                else if (groupToBind.CheckedCount == groupToBind.Count)
                {
                    _checkedCountSpan.TextColor = Color.White;
                    _totalCountSpan.TextColor = Color.White;

                    _habitCountImage.IsVisible = true;
                }
                else
                {
                    _checkedCountSpan.TextColor = DFTheme.ColorStatsHabitBlueText;
                    _totalCountSpan.TextColor = DFTheme.ColorStatsGrayText;

                    _habitCountImage.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Header height is a fixed design value independent of the label content, and the width
        /// ignores the constraint.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var size = new Size
            {
                Width = DFDevice.DeviceWidth, // Note: this measure is used for listview cell.
                Height = CynenoDesignStats.StatsTaskCompletedGroupHeaderItem.Height
            };

            return new SizeRequest(size);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _dateLabel.Layout(CynenoDesignStats.StatsTaskCompletedGroupHeaderDateLabel.RectangleInLayout(x, y));

            // The frame and the label get the same design rectangle, so the centred numbers sit
            // inside the pill.
            _habitCountImageFrame.Layout(CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabel
                .RectangleInLayout(x, y));
            _habitCountLabel.Layout(CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabel
                .RectangleInLayout(x, y));
        }
        
    }
}
