/*
 * Renders one completed-habit row in a grouped list: a small round bullet followed by the habit
 * description, which is struck through and greyed when the row is checked. The row binds Text and
 * Checked from its binding context, and any change to either calls DFAUpdate, which copies the
 * text into the visible label and picks its decoration and colour. OnMeasure sizes the row from
 * the visible label wrapped at a fixed description width. LayoutChildren places that label and
 * centres the bullet against a one-line height taken from a hidden empty label with the same font.
 */
using Cyneno.ThemePurple;
using Xamarin.Forms;

namespace Cyneno
{
    public class DFCHabitCompletedItemLayout : DFALayout
    {
        private readonly Label _descriptionLabel;
        /// <summary>
        /// Empty single-line twin of the description label, measured only to learn a line height so
        /// the bullet lines up with the first line however many lines the real text uses.
        /// </summary>
        private readonly Label _descriptionLabelForMeasurement;
        private readonly Frame _bulletPoint;

        public string Text
        {
            get => (string) GetValue(TextProperty);
        }

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(DFCHabitCompletedItemLayout), null,
                propertyChanged: DFABindablePropertyChanged);

        public bool Checked
        {
            // Checked is stored as an int and only 1 reads as true, so 0 or any other number shows
            // the row unchecked.
            get => (int) GetValue(CheckedProperty) == 1;
        }

        public static readonly BindableProperty CheckedProperty =
            BindableProperty.Create("Checked", typeof(int), typeof(DFCHabitCompletedItemLayout), null,
                propertyChanged: DFABindablePropertyChanged);

        /// <summary>
        /// Shared callback for both properties: it re-applies the whole row state through DFAUpdate
        /// rather than reacting only to the property that changed.
        /// </summary>
        private static void DFABindablePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as DFALayout;
            view?.DFAUpdate();
        }

        public DFCHabitCompletedItemLayout()
        {
            BackgroundColor = Color.Transparent;

            _descriptionLabel = new Label
            {
                TextColor = DFTheme.ColorListDarkText,
                FontFamily = DFUtility.GetRubikFontFamilyLight(),
                FontSize = CynenoDesignStats.StatsTaskCompletedDescriptionLabelFontSize.Value,
                LineHeight = CynenoDesignStats.StatsTaskCompletedDescriptionLabelLineHeight,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation,
                Padding = 0
            };
            Children.Add(_descriptionLabel);

            _descriptionLabelForMeasurement = new Label
            {
                TextColor = DFTheme.ColorListDarkText,
                FontFamily = DFUtility.GetRubikFontFamilyLight(),
                FontSize = CynenoDesignStats.StatsTaskCompletedDescriptionLabelFontSize.Value,
                LineHeight = CynenoDesignStats.StatsTaskCompletedDescriptionLabelLineHeight,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = "",
                Padding = 0
            };
            Children.Add(_descriptionLabelForMeasurement);

            _bulletPoint = new Frame
            {
                BackgroundColor = DFTheme.ColorStatsHabitCompletedBulletPoint,
                HasShadow = false,
                CornerRadius = (float) (CynenoDesignStats.StatsHabitCompletedItemBulletPoint.Width * 0.5)
            };
            Children.Add(_bulletPoint);

            // Both bindings read from the row's binding context, the item the list hands to this
            // template, and feed the properties whose callback refreshes the label.
            SetBinding(CheckedProperty, new Binding("Checked"));
            SetBinding(TextProperty, new Binding("Text"));

            // Only vertical padding is set here; horizontal positions come from design offsets in
            // LayoutChildren.
            Padding = new Thickness(0, CynenoDesignStats.StatsHabitCompletedItemPaddingVertical.Value);
        }

        public override void DFAUpdate()
        {
            _descriptionLabel.Text = Text;

            // Both branches set decoration and colour, so a reused row that switches from checked
            // to unchecked loses the strikethrough and grey text.
            if (Checked)
            {
                _descriptionLabel.TextDecorations = TextDecorations.Strikethrough;
                _descriptionLabel.TextColor = DFTheme.ColorItemLightGrayText;
            }
            else
            {
                _descriptionLabel.TextDecorations = TextDecorations.None;
                _descriptionLabel.TextColor = DFTheme.ColorListDarkText;
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Height follows the real text measured at the fixed description width, so with
            // MaxLines 2 a long description makes the row two lines tall and a short one keeps it
            // at one line; the width constraint passed in is ignored.
            var size = new Size
            {
                Width = DFDevice.DeviceWidth, // Note: this measure is used for listview cell.
                Height = _descriptionLabel.Measure(CynenoDesignStats.StatsHabitCompletedItemDescription.Width, heightConstraint).Minimum.Height
            };

            return new SizeRequest(size);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _descriptionLabel.Layout(new Rectangle(x + CynenoDesignStats.StatsHabitCompletedItemDescription.X,
                y,
                CynenoDesignStats.StatsHabitCompletedItemDescription.Width,
                height));

            // Measuring with width 0 works here because the measured label is empty and
            // single-line, so its height does not depend on this row's text.
            var descriptionHeight = _descriptionLabelForMeasurement.Measure(0, height).Minimum.Height;
            
            // Centres the bullet on that line height: with a line height of 20 and a bullet height
            // of 6, the bullet top lands at y + 7. Its X comes from the design value alone,
            // without adding x.
            _bulletPoint.Layout(new Rectangle(CynenoDesignStats.StatsHabitCompletedItemBulletPoint.X,
                y + (descriptionHeight - CynenoDesignStats.StatsHabitCompletedItemBulletPoint.Height) * 0.5,
                CynenoDesignStats.StatsHabitCompletedItemBulletPoint.Width,
                CynenoDesignStats.StatsHabitCompletedItemBulletPoint.Height));
        }
        
    }
}
