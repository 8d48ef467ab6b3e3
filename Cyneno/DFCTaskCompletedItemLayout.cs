/*
 * List cell for a completed item, with a description of up to two lines on the left and its date
 * on the right. Text and Date are bindable and bound to the same-named properties of the binding
 * context. A change to either reruns DFAUpdate. The cell's height follows the description,
 * measured at the width left after the fixed date column.
 */
using System;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// List cell for one completed task: its description (up to two lines) and the day it was
    /// completed.
    /// </summary>
    public class DFCTaskCompletedItemLayout : DFALayout
    {
        /// <summary>
        /// This width is taken out of the design description width, so the date column sits inside
        /// it at the right end.
        /// </summary>
        private const double DateWidth = 56;

        private readonly Label _descriptionLabel;
        private readonly Label _dateLabel;

        public string Text => (string)GetValue(TextProperty);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(DFCTaskCompletedItemLayout), null,
                propertyChanged: (bindable, oldValue, newValue) => ((DFALayout)bindable).DFAUpdate());

        public DateTime Date => (DateTime)GetValue(DateProperty);

        public static readonly BindableProperty DateProperty =
            BindableProperty.Create("Date", typeof(DateTime), typeof(DFCTaskCompletedItemLayout), default(DateTime),
                propertyChanged: (bindable, oldValue, newValue) => ((DFALayout)bindable).DFAUpdate());

        public DFCTaskCompletedItemLayout()
        {
            BackgroundColor = Color.Transparent;

            _descriptionLabel = new Label
            {
                TextColor = DFTheme.ColorListDarkText,
                FontFamily = DFUtility.GetRubikFontFamilyLight(),
                FontSize = CynenoDesignStats.StatsTaskCompletedDescriptionLabelFontSize.Value,
                LineHeight = CynenoDesignStats.StatsTaskCompletedDescriptionLabelLineHeight,
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Children.Add(_descriptionLabel);

            _dateLabel = new Label
            {
                TextColor = DFTheme.ColorStatsGrayText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = CynenoDesignStats.StatsTaskCompletedGroupHeaderItemsLabelFontSize.Value,
                HorizontalTextAlignment = TextAlignment.End,
                MaxLines = 1
            };
            Children.Add(_dateLabel);

            SetBinding(TextProperty, new Binding("Text"));
            SetBinding(DateProperty, new Binding("Date"));

            // Thickness(0, v) pads top and bottom by v and the sides by 0. OnMeasure adds both
            // vertical sides.
            Padding = new Thickness(0, CynenoDesignStats.StatsHabitCompletedItemPaddingVertical.Value);
        }

        public override void DFAUpdate()
        {
            _descriptionLabel.Text = Text;
            // Formatted with the current culture. An unbound Date shows default(DateTime).
            _dateLabel.Text = Date.ToString("MMM d");
        }

        private double DescriptionWidth => CynenoDesignStats.StatsHabitCompletedItemDescription.Width - DateWidth;

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(DFDevice.DeviceWidth,
                _descriptionLabel.Measure(DescriptionWidth, heightConstraint).Request.Height + Padding.VerticalThickness));

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var left = x + CynenoDesignStats.StatsHabitCompletedItemDescription.X;
            _descriptionLabel.Layout(new Rectangle(left, y, DescriptionWidth, height));
            // The date starts where the description ends and fills the last 56 units of the design
            // width.
            _dateLabel.Layout(new Rectangle(left + DescriptionWidth, y, DateWidth, height));
        }
    }
}
