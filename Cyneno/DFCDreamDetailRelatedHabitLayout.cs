/*
 * Rebuilds a list of plain text rows from the view-model manager whenever the binding context
 * changes, the page appears, or a link popup reports success. The header and the link button share
 * a row above the list. Only the list's visibility is toggled, so the count stays visible when the
 * list is collapsed. A subclass can override ItemType to reuse the layout for tasks, since the
 * header text, link icon and popup all switch on it.
 */
using System.Linq;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Habits linked to the bound dream: a header with their count (a tap opens or closes the
    /// list) and a link button that opens the habit link popup.
    /// </summary>
    public class DFCDreamDetailRelatedHabitLayout : DFALayout
    {
        private readonly StackLayout _contentLayout;
        private readonly Label _headerLabel;
        private readonly DFCImageButton _linkButton;
        private readonly StackLayout _listLayout;

        /// <summary>
        /// The item type listed and linked.
        /// </summary>
        protected virtual string ItemType => DFConstants.ITEMTYPE_HABIT;

        public DFCDreamDetailRelatedHabitLayout()
        {
            _headerLabel = new Label
            {
                TextColor = DFTheme.ColorDetailDark,
                FontFamily = DFUtility.GetRubikFontFamilyMedium(),
                FontSize = 16,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            var tapGesture = new TapGestureRecognizer();
            // Toggles only the list; the header and link button always stay.
            tapGesture.Tapped += (s, e) => _listLayout.IsVisible = !_listLayout.IsVisible;
            _headerLabel.GestureRecognizers.Add(tapGesture);

            _linkButton = new DFCImageButton
            {
                Source = ItemType == DFConstants.ITEMTYPE_HABIT ? "dreamdetaillinkhabit" : "dreamdetaillinktask",
                WidthRequest = 32,
                HeightRequest = 32,
            };
            _linkButton.Clicked += OnLinkClicked;

            _listLayout = new StackLayout { Spacing = 0 };

            _contentLayout = new StackLayout
            {
                Spacing = 8,
                Children =
                {
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _headerLabel, _linkButton } },
                    _listLayout,
                },
            };
            Children.Add(_contentLayout);
        }

        public void Collapse()
        {
            _listLayout.IsVisible = false;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Refreshes when a dream is bound. A context that is not a DFAItemViewModel makes
            // DFAUpdate return early and leaves the previous rows.
            DFAUpdate();
        }

        public override void OnAppearing()
        {
            DFAUpdate();
        }

        public override void DFAUpdate()
        {
            if (!(BindingContext is DFAItemViewModel dream))
            {
                return;
            }
            // Counts only items of ItemType under this dream's Id that are not deleted.
            // Accomplished items stay in the list, greyed.
            var items = DFAItemViewModelManager.Instance.GetViewModelList(ItemType, dream.Id)
                .Where(item => item.Deleted == 0)
                .ToList();
            // Example: three live habits give the habit text followed by " (3)".
            _headerLabel.Text = (ItemType == DFConstants.ITEMTYPE_HABIT ? LocalString.Habit_text : LocalString.Task_text) + " (" + items.Count + ")";
            // Rows are cleared and rebuilt on every update, so repeated updates never duplicate
            // them.
            _listLayout.Children.Clear();
            foreach (var item in items)
            {
                _listLayout.Children.Add(new Label
                {
                    Text = item.Description,
                    TextColor = item.Accomplished == 1 ? DFTheme.ColorItemLightGrayText : DFTheme.ColorDetailDark,
                    FontFamily = DFUtility.GetRubikFontFamily(),
                    FontSize = 15,
                    Padding = new Thickness(0, 8),
                });
            }
        }

        private void OnLinkClicked(object sender, System.EventArgs e)
        {
            if (!(BindingContext is DFAItemViewModel dream))
            {
                return;
            }
            if (ItemType == DFConstants.ITEMTYPE_HABIT)
            {
                // The popup receives the dream's Id and calls OnLinked when it finishes.
                CynenoPopupLayout.Instance.DisplayHabitLink(dream.Id, OnLinked);
            }
            else
            {
                CynenoPopupLayout.Instance.DisplayTaskLink(dream.Id, OnLinked);
            }
        }

        /// <summary>
        /// After a link the list is shown with the newly linked items.
        /// </summary>
        private void OnLinked(object sender, DFCBooleanEventArgs e)
        {
            // A false result leaves the rows and their visibility as they were.
            if (e.Result)
            {
                DFAUpdate();
                _listLayout.IsVisible = true;
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // The height follows the stack, so opening the list grows the layout.
            return _contentLayout.Measure(widthConstraint, heightConstraint);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _contentLayout.Layout(new Rectangle(x, y, width, height));
        }
    }
}
