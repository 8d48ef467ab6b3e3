/*
 * Bottom bar of a list page that lets the user pick a sort order and toggle two filters. Each
 * choice is stored in DFAItemViewModelManager per view type. The four comparisons are static
 * fields, so the manager holds these very delegates and GetSortName can map them back to labels.
 * OnAppearing, reached through the ViewType setter, rebuilds the picker choices and copies the
 * manager's filters onto the switches under _syncing. User changes go through the handlers, which
 * write to the manager first and then raise SortChanged or FilterStatusChanged.
 */
using System;
using System.Linq;
using Cyneno.Localization;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// Bottom bar of the lists: the sort order, show accomplished (checked on Today) and starred
    /// only. The manager's state is set before SortChanged / FilterStatusChanged are raised, as the
    /// handlers only re-read GetVisibleViewModelList.
    /// </summary>
    public class DFCTabBarLayout : DFALayout
    {
        // Each order falls back to the priority order for items that compare equal. Items without
        // a category, dream or due date go last; habits with more repeat days go first.
        private static readonly Comparison<DFAItemViewModel> ByCategory =
            (a, b) => ThenPriority(CompareText(a.AbsoluteCategory, b.AbsoluteCategory), a, b);
        private static readonly Comparison<DFAItemViewModel> ByDream =
            (a, b) => ThenPriority(CompareText(DreamOf(a), DreamOf(b)), a, b);
        /// <summary>
        /// DueOf maps unparsable or missing due dates to DateTime.MaxValue, so they sort after
        /// every real date.
        /// </summary>
        private static readonly Comparison<DFAItemViewModel> ByDue =
            (a, b) => ThenPriority(DueOf(a).CompareTo(DueOf(b)), a, b);
        /// <summary>
        /// The arguments are swapped (b before a) so a higher repeat-day count sorts first. For
        /// example, a habit on "127" (7 days) precedes one on "3" (2 days).
        /// </summary>
        private static readonly Comparison<DFAItemViewModel> ByRepeat =
            (a, b) => ThenPriority(RepeatDaysOf(b).CompareTo(RepeatDaysOf(a)), a, b);

        private readonly Picker _sortPicker;
        private readonly Label _showLabel;
        private readonly Switch _showSwitch;
        private readonly Label _starredLabel;
        private readonly Switch _starredSwitch;
        /// <summary>
        /// This array is rebuilt per view type. A picker index is an index into it, so the picker's
        /// ItemsSource and this array must stay in step.
        /// </summary>
        private Comparison<DFAItemViewModel>[] _sortOptions;
        private string _viewType;
        /// <summary>
        /// True while this code sets control values itself. The handlers return early in that case,
        /// so those sets neither write to the manager nor raise events.
        /// </summary>
        private bool _syncing;

        public event EventHandler SortChanged;
        public event EventHandler FilterStatusChanged;

        public DFCTabBarLayout(string viewType)
        {
            BackgroundColor = Color.White;

            _sortPicker = new Picker
            {
                Title = LocalString.Sort_text,
                TitleColor = DFTheme.ColorListDarkText,
                TextColor = DFTheme.ColorListDarkText,
                FontSize = 13,
                BackgroundColor = Color.Transparent
            };
            _sortPicker.SelectedIndexChanged += OnSortSelected;
            Children.Add(_sortPicker);

            _showLabel = NewLabel();
            Children.Add(_showLabel);
            _showSwitch = new Switch { OnColor = DFTheme.ColorMenuPurpleText };
            _showSwitch.Toggled += OnShowToggled;
            Children.Add(_showSwitch);

            _starredLabel = NewLabel();
            _starredLabel.Text = LocalString.Starred_only_text;
            Children.Add(_starredLabel);
            _starredSwitch = new Switch { OnColor = DFTheme.ColorMenuPurpleText };
            _starredSwitch.Toggled += OnStarredToggled;
            Children.Add(_starredSwitch);

            // Set last because the setter runs OnAppearing, which touches every control created
            // above.
            ViewType = viewType;
        }

        /// <summary>
        /// "today", "dream", "habit" or "task"; a change reloads the bar for that list.
        /// </summary>
        public string ViewType
        {
            get => _viewType;
            set
            {
                _viewType = value;
                OnAppearing();
            }
        }

        /// <summary>
        /// Name of a sort order offered here, or null for the priority order (or any other).
        /// </summary>
        internal static string GetSortName(Comparison<DFAItemViewModel> comparison)
        {
            // Delegate equality is used, so only these four static instances match. Any other
            // comparison, priority included, gives null.
            if (comparison == ByCategory) return LocalString.Tabbar_Category_text;
            if (comparison == ByDream) return LocalString.Tabbar_Dream_text;
            if (comparison == ByDue) return LocalString.Tabbar_Due_text;
            if (comparison == ByRepeat) return LocalString.Tabbar_Repeat_text;
            return null;
        }

        /// <summary>
        /// Shows the manager's current filters without raising events.
        /// </summary>
        public override void OnAppearing()
        {
            _syncing = true;
            switch (_viewType)
            {
                case DFConstants.ITEMTYPE_DREAM:
                    _sortOptions = new[] { ByCategory, ByDue };
                    break;
                case DFConstants.ITEMTYPE_TASK:
                    _sortOptions = new[] { ByCategory, ByDream, ByDue };
                    break;
                // The default branch covers "today", "habit" and any other view type.
                default:
                    _sortOptions = new[] { ByCategory, ByDream, ByRepeat };
                    break;
            }
            _sortPicker.ItemsSource = _sortOptions.Select(GetSortName).ToList();
            // An index of -1 shows the picker's "Sort" title instead of an entry, and _syncing
            // keeps OnSortSelected from acting on it.
            _sortPicker.SelectedIndex = -1;
            _showLabel.Text = _viewType == DFConstants.ITEMTYPE_TODAY
                ? LocalString.Show_checked_text
                : LocalString.Show_accomplished_text;
            // The switch means "show" while the manager stores "hide", hence the negation here and
            // in OnShowToggled.
            _showSwitch.IsToggled = !DFAItemViewModelManager.Instance.GetHideAccomplished(_viewType);
            _starredSwitch.IsToggled = DFAItemViewModelManager.Instance.GetStarredOnly(_viewType);
            _syncing = false;
        }

        private void OnSortSelected(object sender, EventArgs e)
        {
            // An index of -1 comes from the reset below and from OnAppearing, and must not choose
            // an order.
            if (_syncing || _sortPicker.SelectedIndex < 0)
            {
                return;
            }
            DFAItemViewModelManager.Instance.SetSortComparison(_viewType, _sortOptions[_sortPicker.SelectedIndex]);
            // The picker goes back to its "Sort" title; the sort label shows the order.
            _syncing = true;
            _sortPicker.SelectedIndex = -1;
            _syncing = false;
            // Raised only after the manager holds the new comparison, because listeners re-read
            // the list from it.
            SortChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnShowToggled(object sender, ToggledEventArgs e)
        {
            if (_syncing)
            {
                return;
            }
            // Switch on means show, so hide is stored as !e.Value.
            DFAItemViewModelManager.Instance.SetHideAccomplished(_viewType, !e.Value);
            FilterStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnStarredToggled(object sender, ToggledEventArgs e)
        {
            if (_syncing)
            {
                return;
            }
            DFAItemViewModelManager.Instance.SetStarredOnly(_viewType, e.Value);
            FilterStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        private static Label NewLabel()
        {
            return new Label
            {
                FontSize = 12,
                TextColor = DFTheme.ColorListDarkText,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
        }

        private static int ThenPriority(int result, DFAItemViewModel a, DFAItemViewModel b)
        {
            // Only a tie (0) falls through to the priority order.
            return result != 0 ? result : DFASortService.SortByPriorityAscending(a, b);
        }

        private static int CompareText(string a, string b)
        {
            // Null and empty both count as missing. false.CompareTo(true) is -1, so a present text
            // sorts before a missing one. Two missing texts tie at 0 and go to priority.
            if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
            {
                return string.IsNullOrEmpty(a).CompareTo(string.IsNullOrEmpty(b));
            }
            // The comparison ignores case and uses the current culture, so the order can differ
            // between device languages.
            return string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
        }

        private static string DreamOf(DFAItemViewModel viewModel)
        {
            // Iditem is looked up as a dream id. No id, or no dream found, gives null, which
            // CompareText puts last.
            return string.IsNullOrEmpty(viewModel.Iditem)
                ? null
                : DFAItemViewModelManager.Instance.GetViewModelById(DFConstants.ITEMTYPE_DREAM, viewModel.Iditem)?.Description;
        }

        private static DateTime DueOf(DFAItemViewModel viewModel)
        {
            return DateTime.TryParse(viewModel.Due, out DateTime due) ? due : DateTime.MaxValue;
        }

        private static int RepeatDaysOf(DFAItemViewModel viewModel)
        {
            // A non-numeric Dayofweek counts as 0 days. Only bits 0–6 are counted, so "31"
            // (0b11111) gives 5.
            int.TryParse(viewModel.Dayofweek, out int days);
            int count = 0;
            for (int i = 0; i < 7; i++)
            {
                count += (days >> i) & 1;
            }
            return count;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Each slot is a fraction of the width: picker 3–25%, show label 26–52%, show switch
            // 53–67%, starred label 67–86%, starred switch 86–100%.
            _sortPicker.Layout(new Rectangle(x + width * 0.03, y, width * 0.22, height));
            _showLabel.Layout(new Rectangle(x + width * 0.26, y, width * 0.26, height));
            _showSwitch.Layout(new Rectangle(x + width * 0.53, y, width * 0.14, height));
            _starredLabel.Layout(new Rectangle(x + width * 0.67, y, width * 0.19, height));
            _starredSwitch.Layout(new Rectangle(x + width * 0.86, y, width * 0.14, height));
        }
    }
}
