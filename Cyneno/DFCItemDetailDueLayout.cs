/*
 * Due-date box of the detail pages. A caption sits on the left, a check box that sets or clears
 * the due date sits next to it, and after that the date picker and a no-due label share one
 * rectangle, only one of them visible. DFAUpdate reads the bound item's Due under the _updating
 * guard. Ticking the box, unticking it, or picking a date writes Due back. A set date is always
 * written as the chosen day at 23:59:59 in invariant culture, and a cleared one as null.
 */
using System;
using System.Globalization;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Due date box: a caption, a check box that gives or clears the due date, and the date
    /// picker (shown while a date is set; "No due date" otherwise). The bound item's Due is
    /// written as "yyyy-MM-dd 23:59:59", the end of the chosen day.
    /// </summary>
    public class DFCItemDetailDueLayout : DFCItemDetailBoundLayout
    {
        private readonly Label _captionLabel;
        private readonly CheckBox _dueCheckBox;
        private readonly DatePicker _datePicker;
        private readonly Label _noDueLabel;
        private bool _updating;

        public DFCItemDetailDueLayout()
            : base("Due")
        {
            HorizontalOptions = LayoutOptions.Center;

            _captionLabel = DFCItemDetailCategoryLayout.CreateCaption(LocalString.Due_date_text);
            Children.Add(_captionLabel);

            _dueCheckBox = new CheckBox { Color = DFTheme.ColorMenuPurpleText };
            _dueCheckBox.CheckedChanged += OnCheckedChanged;
            Children.Add(_dueCheckBox);

            _datePicker = new DatePicker
            {
                Format = "MMM dd, yyyy",
                TextColor = DFTheme.ColorDetailDark,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = 15,
            };
            _datePicker.DateSelected += OnDateSelected;
            Children.Add(_datePicker);

            _noDueLabel = new Label
            {
                Text = LocalString.No_due_text,
                TextColor = DFTheme.ColorItemLightGrayText,
                FontFamily = DFUtility.GetRubikFontFamily(),
                FontSize = 15,
                VerticalTextAlignment = TextAlignment.Center,
            };
            Children.Add(_noDueLabel);
        }

        public override void DFAUpdate()
        {
            if (ViewModel == null)
            {
                return;
            }
            // A null or unparseable Due counts as no due date, so the box is unchecked and the
            // no-due label shows.
            var hasDue = DateTime.TryParse(ViewModel.Due, out var due);
            _updating = true;
            _dueCheckBox.IsChecked = hasDue;
            // With no due date the picker is reset to today, so that ticking the box afterwards
            // writes today's date.
            _datePicker.Date = hasDue ? due.Date : DateTime.Today;
            _updating = false;
            // Visibility follows the parsed value of Due. The edit handlers below do not change
            // it; only a later DFAUpdate does.
            _datePicker.IsVisible = hasDue;
            _noDueLabel.IsVisible = !hasDue;
        }

        private void OnCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (_updating || ViewModel == null)
            {
                return;
            }
            // Checking writes the picker's current day as the due date, and unchecking clears Due
            // to null.
            ViewModel.Due = e.Value ? FormatDue(_datePicker.Date) : null;
        }

        private void OnDateSelected(object sender, DateChangedEventArgs e)
        {
            if (_updating || ViewModel == null)
            {
                return;
            }
            ViewModel.Due = FormatDue(e.NewDate);
        }

        private static string FormatDue(DateTime date)
        {
            // The time of day is always 23:59:59, so the item is due at the end of the chosen day.
            // The invariant culture keeps the digits and separators the same in every locale.
            return date.ToString("yyyy-MM-dd 23:59:59", CultureInfo.InvariantCulture);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // A fixed design size regardless of the constraints, matching the other detail boxes.
            return new SizeRequest(new Size(CynenoDesignItemDetail.DetailCommonBoxWidth.Value, CynenoDesignItemDetail.DetailCommonBoxHeight.Value));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            const double checkBoxSize = 32;
            // The caption takes 40% and the check box is centered vertically after it, with the
            // value area 8 points further on. For example, with a width of 300 the box sits 120
            // points in and the picker or label starts at 160 and is 180-40 = 140 points wide.
            var valueX = x + width * 0.4;
            _captionLabel.Layout(new Rectangle(x, y, width * 0.4, height));
            _dueCheckBox.Layout(new Rectangle(valueX, y + (height - checkBoxSize) * 0.5, checkBoxSize, checkBoxSize));
            var valueRect = new Rectangle(valueX + checkBoxSize + 8, y, width * 0.6 - checkBoxSize - 8, height);
            _datePicker.Layout(valueRect);
            _noDueLabel.Layout(valueRect);
        }
    }
}
