/*
 * Header cell for a group of completed tasks that shows the group's Text and, on a rounded frame,
 * the group's Count. The bindable Text is bound to the binding context's Text, and each change of
 * it runs DFAUpdate. DFAUpdate also reads Count when the context is a
 * DFCTaskCompletedHistoryGroup. Size and positions come from fixed CynenoDesignStats rectangles,
 * not from the layout constraints.
 */
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Group header for one week of completed tasks: the week's dates (the group's Text) and a
    /// pill with the number of tasks completed that week.
    /// </summary>
    public class DFCTaskCompletedGroupHeaderLayout : DFALayout
    {
        private readonly Label _dateLabel;
        private readonly Frame _countFrame;
        private readonly Label _countLabel;

        public string Text => (string)GetValue(TextProperty);

        /// <summary>
        /// The property-changed callback is the only thing that refreshes the labels. It fires only
        /// when the value actually changes, so a Text that stays null triggers no update.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(DFCTaskCompletedGroupHeaderLayout), null,
                propertyChanged: (bindable, oldValue, newValue) => ((DFALayout)bindable).DFAUpdate());

        public DFCTaskCompletedGroupHeaderLayout()
        {
            BackgroundColor = Color.Transparent;

            _dateLabel = new Label
            {
                TextColor = DFTheme.ColorStatsDetailPageTitleText,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderDateLabelFontSize.Value,
                VerticalTextAlignment = TextAlignment.Center,
                MaxLines = 1
            };
            Children.Add(_dateLabel);

            _countFrame = new Frame
            {
                BackgroundColor = DFTheme.ColorStatsTaskCompletedCountFrame,
                HasShadow = false,
                Padding = 0,
                CornerRadius = (float)(CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabel.Height * 0.5)
            };
            Children.Add(_countFrame);

            // Laid out on the frame's rectangle, so the count is drawn on the pill.
            _countLabel = new Label
            {
                TextColor = DFTheme.ColorStatsHabitBlueText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabelFontSize.Value,
                CharacterSpacing = CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabelLetterSpacing,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                MaxLines = 1
            };
            // Added after the frame, so it is drawn above it.
            Children.Add(_countLabel);

            SetBinding(TextProperty, new Binding("Text"));
        }

        public override void DFAUpdate()
        {
            _dateLabel.Text = Text;
            // Any other binding context leaves the count label as it was.
            if (BindingContext is DFCTaskCompletedHistoryGroup group)
            {
                _countLabel.Text = $"{group.Count}";
                // A count of zero is shown in gray instead of blue.
                _countLabel.TextColor = group.Count == 0 ? DFTheme.ColorStatsGrayText : DFTheme.ColorStatsHabitBlueText;
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(DFDevice.DeviceWidth, CynenoDesignStats.StatsTaskCompletedGroupHeaderItem.Height));

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _dateLabel.Layout(CynenoDesignStats.StatsTaskCompletedGroupHeaderDateLabel.RectangleInLayout(x, y));
            _countFrame.Layout(CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabel.RectangleInLayout(x, y));
            // Uses the same rectangle as the frame with centered text, so the count sits in the
            // middle of the pill.
            _countLabel.Layout(CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabel.RectangleInLayout(x, y));
        }
    }
}
