/*
 * Edits the repeat days of the habit currently bound to DFCHabitEditLayout.Instance through seven
 * checkboxes under day labels. ShowPopup reads Dayofweek as an integer bit mask into the boxes.
 * Each box change recomputes the mask so Save is enabled only when some day is chosen, and Save
 * writes the mask back as text. Cancel and Save both raise OnCompleted, but only Save changes the
 * habit, which is looked up again on each call rather than kept.
 */
using System;
using Cyneno.Localization;
using Cyneno.ThemePurple;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Picks the repeat days of the habit shown on DFCHabitEditLayout. Dayofweek is an int mask:
    /// bit 0 = Monday ... bit 6 = Sunday. Save needs at least one day.
    /// </summary>
    public class DFCPurpleHabitEditDayOfWeekLayout : DFALayout
    {
        public event EventHandler OnCompleted;

        private readonly Grid _content;
        /// <summary>
        /// Index i is the day at bit i, in the same Monday-first order as the labels.
        /// </summary>
        private readonly CheckBox[] _dayCheckBoxes = new CheckBox[7];
        private readonly Button _saveButton;

        public DFCPurpleHabitEditDayOfWeekLayout()
        {
            BackgroundColor = Color.White;

            string[] dayNames =
            {
                LocalString.Monday_mid, LocalString.Tuesday_mid, LocalString.Wednesday_mid, LocalString.Thursday_mid,
                LocalString.Friday_mid, LocalString.Saturday_mid, LocalString.Sunday_mid
            };

            _content = new Grid
            {
                Padding = new Thickness(16, 24, 16, 16),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            var title = new Label
            {
                Text = LocalString.Repeat_days_text,
                FontFamily = DFUtility.GetFontFamilyBold(),
                FontSize = 18,
                TextColor = DFTheme.ColorListDarkText
            };
            // Children.Add takes left, right, top and bottom, so the title spans all seven columns
            // of row 0, as the button row does in row 3.
            _content.Children.Add(title, 0, 7, 0, 1);

            for (var i = 0; i < 7; i++)
            {
                // One equal-width column per day, added as the days are built, so the grid ends
                // with exactly seven.
                _content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                _content.Children.Add(new Label
                {
                    Text = dayNames[i],
                    FontFamily = DFUtility.GetFontFamily(),
                    FontSize = 13,
                    TextColor = DFTheme.ColorListDarkText,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.End
                }, i, 1);
                _dayCheckBoxes[i] = new CheckBox { Color = DFTheme.ColorMenuPurpleText, HorizontalOptions = LayoutOptions.Center };
                // The handler reads _saveButton, which is assigned further down; it only runs once
                // a box changes, and nothing changes a box before the constructor ends.
                _dayCheckBoxes[i].CheckedChanged += (s, e) => _saveButton.IsEnabled = DayMask != 0;
                _content.Children.Add(_dayCheckBoxes[i], i, 2);
            }

            var cancelButton = CreateButton(PurpleCommonString.Cancel_text, DFTheme.ColorItemLightGrayText);
            cancelButton.Clicked += (s, e) => OnCompleted?.Invoke(this, EventArgs.Empty);
            _saveButton = CreateButton(LocalString.save_text, DFTheme.ColorMenuPurpleText);
            _saveButton.Clicked += OnSave;
            _content.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                Children = { cancelButton, _saveButton }
            }, 0, 7, 3, 4);
            Children.Add(_content);
        }

        private static Button CreateButton(string text, Color textColor)
        {
            return new Button
            {
                Text = text,
                BackgroundColor = Color.Transparent,
                TextColor = textColor,
                FontFamily = DFUtility.GetFontFamilyBold(),
                FontSize = 15
            };
        }

        /// <summary>
        /// Read fresh on each use; null when the edit layout is not bound to a DFAItemViewModel.
        /// </summary>
        private static DFAItemViewModel HabitViewModel => DFCHabitEditLayout.Instance.BindingContext as DFAItemViewModel;

        private int DayMask
        {
            get
            {
                var mask = 0;
                for (var i = 0; i < 7; i++)
                {
                    if (_dayCheckBoxes[i].IsChecked)
                    {
                        // E.g. Monday, Wednesday and Friday set bits 0, 2 and 4: 1 + 4 + 16 = 21.
                        mask |= 1 << i;
                    }
                }
                return mask;
            }
        }

        public void ShowPopup()
        {
            // A null habit, a null Dayofweek or non-numeric text makes TryParse fail and leave
            // mask at 0, so every box starts clear and Save starts disabled.
            int.TryParse(HabitViewModel?.Dayofweek, out var mask);
            for (var i = 0; i < 7; i++)
            {
                _dayCheckBoxes[i].IsChecked = (mask & (1 << i)) != 0;
            }
            // Set here as well, because assigning IsChecked its current value raises no
            // CheckedChanged, and the button would otherwise keep its state from the last showing.
            _saveButton.IsEnabled = DayMask != 0;
            IsVisible = true;
        }

        private void OnSave(object sender, EventArgs e)
        {
            var viewModel = HabitViewModel;
            // The habit is fetched again here; with none bound nothing is written, but OnCompleted
            // still fires.
            if (viewModel != null && DayMask != 0)
            {
                viewModel.Dayofweek = DayMask.ToString();
            }
            OnCompleted?.Invoke(this, EventArgs.Empty);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _content.Layout(new Rectangle(x, y, width, height));
        }
    }
}
