/*
 * Edits a habit's repeat days, stored as the decimal string of a bit mask in the bound item's
 * Dayofweek. In popup mode, one label shows a generated summary and a tap opens the day-of-week
 * popup. Otherwise, seven day labels sit over seven check boxes, and each check change rewrites
 * the mask. DFAUpdate pushes the mask into the controls, and OnDayCheckedChanged pushes the
 * controls back into the mask. The _updating flag keeps the first direction from triggering the
 * second.
 */
using System;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Repeat days of a habit, kept in the bound item's Dayofweek mask (bit 0 = Monday ... bit
    /// 6 = Sunday). With openPopup the box shows the days as text and a tap opens the day-of-week
    /// popup (the edit page); otherwise it shows a check box under each day (the add page).
    /// showCaption puts the "Repeat days" caption on the left.
    /// </summary>
    public class DFCHabitRepeatDaysLayout : DFCItemDetailBoundLayout
    {
        /// <summary>
        /// The seven low bits, one per day (127). Bits above them belong to no day and are kept on
        /// write.
        /// </summary>
        internal const int DayBits = 0b1111111;

        private readonly bool _openPopup;
        private readonly Label _captionLabel;
        private readonly Label _summaryLabel;
        private readonly Label[] _dayLabels = new Label[7];
        private readonly CheckBox[] _dayCheckBoxes = new CheckBox[7];
        /// <summary>
        /// Set while DFAUpdate assigns IsChecked, so the CheckedChanged events this fires do not
        /// write the mask back half-updated.
        /// </summary>
        private bool _updating;

        public DFCHabitRepeatDaysLayout(bool openPopup, bool showCaption)
            : base("Dayofweek")
        {
            HorizontalOptions = LayoutOptions.Center;
            _openPopup = openPopup;

            if (showCaption)
            {
                _captionLabel = DFCItemDetailCategoryLayout.CreateCaption(LocalString.Repeat_days_text);
                Children.Add(_captionLabel);
            }

            if (openPopup)
            {
                _summaryLabel = new Label
                {
                    TextColor = DFTheme.ColorDetailDark,
                    FontFamily = DFUtility.GetRubikFontFamily(),
                    FontSize = 15,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                var tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += (s, e) => CynenoPopupLayout.Instance.DisplayDayOfWeek();
                _summaryLabel.GestureRecognizers.Add(tapGesture);
                Children.Add(_summaryLabel);
                // In popup mode the day labels and check boxes are never created, so those arrays
                // stay full of nulls. Every later method checks _openPopup before touching them.
                return;
            }

            string[] dayNames =
            {
                LocalString.Monday_mid, LocalString.Tuesday_mid, LocalString.Wednesday_mid, LocalString.Thursday_mid,
                LocalString.Friday_mid, LocalString.Saturday_mid, LocalString.Sunday_mid
            };
            for (var i = 0; i < 7; i++)
            {
                _dayLabels[i] = new Label
                {
                    Text = dayNames[i],
                    TextColor = DFTheme.ColorDetailDark,
                    FontFamily = DFUtility.GetRubikFontFamily(),
                    FontSize = 12,
                    HorizontalTextAlignment = TextAlignment.Center,
                };
                Children.Add(_dayLabels[i]);
                _dayCheckBoxes[i] = new CheckBox { Color = DFTheme.ColorMenuPurpleText };
                _dayCheckBoxes[i].CheckedChanged += OnDayCheckedChanged;
                Children.Add(_dayCheckBoxes[i]);
            }
        }

        public override void DFAUpdate()
        {
            if (ViewModel == null)
            {
                return;
            }
            if (_openPopup)
            {
                var days = DFCStringService.GenerateRepeatDaysString(ViewModel.Dayofweek);
                // A null or empty generated string shows the Change_repeat_all text instead.
                _summaryLabel.Text = string.IsNullOrEmpty(days) ? LocalString.Change_repeat_all_text : days;
                return;
            }
            // A failed parse leaves the mask at 0, so every box is unchecked. For example, "5"
            // (0b101) checks Monday and Wednesday.
            int.TryParse(ViewModel.Dayofweek, out var mask);
            _updating = true;
            for (var i = 0; i < 7; i++)
            {
                _dayCheckBoxes[i].IsChecked = (mask & (1 << i)) != 0;
            }
            _updating = false;
        }

        /// <summary>
        /// Writes the checked days into the day bits; bits above them are kept.
        /// </summary>
        private void OnDayCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (_updating || ViewModel == null)
            {
                return;
            }
            int.TryParse(ViewModel.Dayofweek, out var mask);
            // The day bits are cleared and then rebuilt from the boxes. For example, "133" (128+5)
            // becomes 128; with only Tuesday checked, the result is 130.
            mask &= ~DayBits;
            for (var i = 0; i < 7; i++)
            {
                if (_dayCheckBoxes[i].IsChecked)
                {
                    mask |= 1 << i;
                }
            }
            // An unparseable Dayofweek is replaced here by a mask built only from the boxes.
            ViewModel.Dayofweek = mask.ToString();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The caption takes the left 40%, and the remaining 60% is shared by the summary or
            // the day columns.
            if (_captionLabel != null)
            {
                _captionLabel.Layout(new Rectangle(x, y, width * 0.4, height));
                x += width * 0.4;
                width *= 0.6;
            }
            if (_openPopup)
            {
                _summaryLabel.Layout(new Rectangle(x, y, width, height));
                return;
            }
            const double labelHeight = 20, checkBoxSize = 32;
            // Seven equal columns, each with a 32-point box centered under a 20-point label. For
            // example, a width of 280 gives 40-point columns and puts each box 4 points into its
            // column.
            var column = width / 7;
            for (var i = 0; i < 7; i++)
            {
                _dayLabels[i].Layout(new Rectangle(x + column * i, y, column, labelHeight));
                _dayCheckBoxes[i].Layout(new Rectangle(x + column * i + (column - checkBoxSize) * 0.5, y + labelHeight, checkBoxSize, checkBoxSize));
            }
        }
    }
}
