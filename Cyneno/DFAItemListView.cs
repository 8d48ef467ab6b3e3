/*
 * A ListView whose rows are DFAItemViewModel instances drawn by DFAItemViewCell. ViewType is
 * pushed into every row model whenever the source or the type is set, so either can be assigned
 * first. A tap goes to the main page's edit method for the item's type, except in the shared
 * manager's edit mode, where it toggles Selected. MoveItem rewrites Priority over the manager's
 * list for this view type, saves it, then moves the row in the shown collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Cyneno
{
    /// <summary>
    /// List of dreams, habits or tasks with DFAItemViewCell rows. A tap opens the item's detail
    /// page, or toggles its selection in edit mode.
    /// </summary>
    public class DFAItemListView : ListView
    {
        private ObservableCollection<DFAItemViewModel> _dfaSource;
        private string _viewType;

        public DFAItemListView(ListViewCachingStrategy strategy) : base(strategy)
        {
            BackgroundColor = Color.Transparent;
            SeparatorVisibility = SeparatorVisibility.None;
            // Selection lives in the view models' Selected flag, so the ListView's own selection
            // stays off.
            SelectionMode = ListViewSelectionMode.None;
            ItemTemplate = new DataTemplate(typeof(DFAItemViewCell));
            ItemTapped += OnItemTapped;
        }

        /// <summary>
        /// The shown rows; each gets this list's ViewType.
        /// </summary>
        public ObservableCollection<DFAItemViewModel> DFASource
        {
            get => _dfaSource;
            set
            {
                _dfaSource = value;
                ApplyViewType();
                // Types are applied before ItemsSource, so the rows are bound with ViewType
                // already set.
                ItemsSource = value;
            }
        }

        public string ViewType
        {
            get => _viewType;
            set
            {
                _viewType = value;
                ApplyViewType();
            }
        }

        private void ApplyViewType()
        {
            if (_dfaSource == null)
            {
                // A ViewType set before any source stays in _viewType and is applied when a source
                // arrives.
                return;
            }
            foreach (var viewModel in _dfaSource)
            {
                viewModel.ViewType = _viewType;
            }
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!(e.Item is DFAItemViewModel viewModel))
            {
                return;
            }
            // Edit mode is read from the shared manager, not from the tapped row's model.
            if (DFAItemViewModelManager.Instance.Editing)
            {
                viewModel.Selected = !viewModel.Selected;
                return;
            }
            // Types other than the three constants do nothing on tap.
            switch (viewModel.Type)
            {
                case DFConstants.ITEMTYPE_DREAM:
                    CynenoPurpleMainPage.Instance.EditDream(viewModel);
                    break;
                case DFConstants.ITEMTYPE_HABIT:
                    CynenoPurpleMainPage.Instance.EditHabit(viewModel);
                    break;
                case DFConstants.ITEMTYPE_TASK:
                    CynenoPurpleMainPage.Instance.EditTask(viewModel);
                    break;
            }
        }

        /// <summary>
        /// Moves the dragged item to the place of the target and renumbers the priorities of the
        /// whole list of that type in the new order.
        /// </summary>
        public void MoveItem(DFAItemViewModel dragged, DFAItemViewModel target)
        {
            if (dragged == null || target == null || dragged == target)
            {
                return;
            }
            // The order comes from the manager's list for this view type sorted by Priority, not
            // from the shown collection.
            List<DFAItemViewModel> list = DFAItemViewModelManager.Instance.GetViewModelList(_viewType)
                .OrderBy(viewModel => viewModel.Priority).ToList();
            if (!list.Contains(dragged) || !list.Contains(target))
            {
                return;
            }
            // The index is taken before removal. With [A, B, C, D], dropping A on C takes index 2,
            // removes A to give [B, C, D], then inserts to give [B, C, A, D]. Dropping D on B
            // gives [A, D, B, C].
            var targetIndex = list.IndexOf(target);
            list.Remove(dragged);
            list.Insert(targetIndex, dragged);
            // Priorities become 0 to n − 1 in list order, and only items whose value differs are
            // written.
            for (var i = 0; i < list.Count; i++)
            {
                if (list[i].Priority != i)
                {
                    list[i].Priority = i;
                }
            }
            // Saved once, after all the priorities are written.
            DFAItemModelManager.Instance.UpdateDBNow();

            if (_dfaSource != null && _dfaSource.Contains(target))
            {
                // Move takes the old index and then the new one. With [A, B, C, D], Move(0, 2)
                // gives [B, C, A, D], the same order as the list above.
                _dfaSource.Move(_dfaSource.IndexOf(dragged), _dfaSource.IndexOf(target));
            }
        }
    }
}
