/*
 * Routes every per-type request (today, dream, habit, task, milestone) to one of five
 * DFAItemViewModelList instances, keyed by DFConstants type strings. It also keeps in-memory
 * filter flags per type, for hiding accomplished items and for showing starred items only, which
 * GetVisibleViewModelList and SelectAll apply. Habit items live in both the habit list and the
 * today list, so adding and removing a habit touches both. Unknown type strings get neutral
 * answers: false, 0, null, or true from IsEmpty. For the today list, completion is read from the
 * view model's Checked value; for the other lists it is read from the item's Accomplished value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace Cyneno
{
    public class DFAItemViewModelManager
    {
        /// <summary>
        /// Only today, task, habit and dream have flags. Milestones are answered by fixed values in
        /// the getters, and setters ignore them.
        /// </summary>
        private bool _hideAccomplishedToday = false;
        private bool _hideAccomplishedTask = false;
        private bool _hideAccomplishedHabit = false;
        private bool _hideAccomplishedDream = false;

        private bool _starredOnlyToday = false;
        private bool _starredOnlyTask = false;
        private bool _starredOnlyHabit = false;
        private bool _starredOnlyDream = false;

        /// <summary>
        /// ResetViewStatus sets this back to true; only when it was false are the lists asked to
        /// resynchronize.
        /// </summary>
        public bool ShowDetail { get; set; } = true;

        private static DFAItemViewModelManager _instance;

        /// <summary>
        /// Mirrored into the dream, habit and task lists by the Editing setter.
        /// </summary>
        private bool _editing = false;

        public static DFAItemViewModelManager Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new DFAItemViewModelManager();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Each list is created once in the constructor. The properties are private, so other code
        /// reaches the lists only through the type-keyed methods below.
        /// </summary>
        private DFAItemViewModelList ViewModelListToday { get; set; }
        private DFAItemViewModelList ViewModelListDream { get; set; }
        private DFAItemViewModelList ViewModelListHabit { get; set; }
        private DFAItemViewModelList ViewModelListTask { get; set; }
        private DFAItemViewModelList ViewModelListMilestone { get; set; }

        private DFAItemViewModelManager()
        {
            this.ViewModelListToday = new DFAItemViewModelList("today");
            this.ViewModelListDream = new DFAItemViewModelList("dream");
            this.ViewModelListHabit = new DFAItemViewModelList("habit");
            this.ViewModelListTask = new DFAItemViewModelList("task");
            this.ViewModelListMilestone = new DFAItemViewModelList("milestone");
        }

        /// <summary>
        /// Milestones always report true, so GetVisibleViewModelList always leaves out accomplished
        /// milestones; unknown types report false.
        /// </summary>
        public bool GetHideAccomplished(string type)
        {

            switch (type)
            {
                case DFConstants.ITEMTYPE_TODAY:
                    return _hideAccomplishedToday;

                case DFConstants.ITEMTYPE_TASK:
                    return _hideAccomplishedTask;

                case DFConstants.ITEMTYPE_HABIT:
                    return _hideAccomplishedHabit;

                case DFConstants.ITEMTYPE_DREAM:
                    return _hideAccomplishedDream;

                case DFConstants.ITEMTYPE_MILESTONE:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Milestone and unknown types fall through with no effect, since there is no flag to
        /// store.
        /// </summary>
        public void SetHideAccomplished(string type, bool hide)
        {
            switch (type)
            {
                case DFConstants.ITEMTYPE_TODAY:
                    _hideAccomplishedToday = hide;
                    break;

                case DFConstants.ITEMTYPE_TASK:
                    _hideAccomplishedTask = hide;
                    break;

                case DFConstants.ITEMTYPE_HABIT:
                    _hideAccomplishedHabit = hide;
                    break;

                case DFConstants.ITEMTYPE_DREAM:
                    _hideAccomplishedDream = hide;
                    break;
            }
        }

        /// <summary>
        /// Milestones and unknown types never filter by star.
        /// </summary>
        public bool GetStarredOnly(string type)
        {
            switch (type)
            {
                case DFConstants.ITEMTYPE_TODAY:
                    return _starredOnlyToday;

                case DFConstants.ITEMTYPE_TASK:
                    return _starredOnlyTask;

                case DFConstants.ITEMTYPE_HABIT:
                    return _starredOnlyHabit;

                case DFConstants.ITEMTYPE_DREAM:
                    return _starredOnlyDream;

                case DFConstants.ITEMTYPE_MILESTONE:
                    return false;

                default:
                    return false;
            }
        }

        public void SetStarredOnly(string type, bool starredOnly)
        {
            switch (type)
            {
                case DFConstants.ITEMTYPE_TODAY:
                    _starredOnlyToday = starredOnly;
                    break;

                case DFConstants.ITEMTYPE_TASK:
                    _starredOnlyTask = starredOnly;
                    break;

                case DFConstants.ITEMTYPE_HABIT:
                    _starredOnlyHabit = starredOnly;
                    break;

                case DFConstants.ITEMTYPE_DREAM:
                    _starredOnlyDream = starredOnly;
                    break;
            }
        }

        /// <summary>
        /// Setting the current value returns early without touching the lists. A change is pushed
        /// to the dream, habit and task lists only; today and milestone lists are left as they are.
        /// </summary>
        public bool Editing
        {
            get
            {
                return _editing;
            }
            set
            {
                if (_editing == value)
                {
                    return;
                }

                _editing = value;

                ViewModelListDream.ChangeEditStatusAll(value);
                ViewModelListHabit.ChangeEditStatusAll(value);
                ViewModelListTask.ChangeEditStatusAll(value);
            }
        }

        /// <summary>
        /// Milestones and unknown types always report that they are not sorting.
        /// </summary>
        public bool GetSortingStatus(string type)
        {
            switch (type)
            {
                case DFConstants.ITEMTYPE_TODAY:
                    return this.ViewModelListToday.Sorting;

                case DFConstants.ITEMTYPE_DREAM:
                    return this.ViewModelListDream.Sorting;

                case DFConstants.ITEMTYPE_HABIT:
                    return this.ViewModelListHabit.Sorting;

                case DFConstants.ITEMTYPE_TASK:
                    return this.ViewModelListTask.Sorting;

                case DFConstants.ITEMTYPE_MILESTONE:
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Milestones and unknown types have no stored comparison, so they fall back to
        /// SortByPriorityAscending.
        /// </summary>
        public Comparison<DFAItemViewModel> GetSortComparison(string type)
        {
            switch (type)
            {
                case DFConstants.ITEMTYPE_TODAY:
                    return this.ViewModelListToday.SortComparison;

                case DFConstants.ITEMTYPE_DREAM:
                    return this.ViewModelListDream.SortComparison;

                case DFConstants.ITEMTYPE_HABIT:
                    return this.ViewModelListHabit.SortComparison;

                case DFConstants.ITEMTYPE_TASK:
                    return this.ViewModelListTask.SortComparison;

                case DFConstants.ITEMTYPE_MILESTONE:
                    return DFASortService.SortByPriorityAscending;

                default:
                    return DFASortService.SortByPriorityAscending;
            }
        }

        /// <summary>
        /// Returns false when the type keeps no comparison, which tells the caller the change was
        /// not applied.
        /// </summary>
        public bool SetSortComparison(string type, Comparison<DFAItemViewModel> comparison)
        {
            switch (type)
            {
                case DFConstants.ITEMTYPE_TODAY:
                    this.ViewModelListToday.SortComparison = comparison;
                    return true;

                case DFConstants.ITEMTYPE_DREAM:
                    this.ViewModelListDream.SortComparison = comparison;
                    return true;

                case DFConstants.ITEMTYPE_HABIT:
                    this.ViewModelListHabit.SortComparison = comparison;
                    return true;

                case DFConstants.ITEMTYPE_TASK:
                    this.ViewModelListTask.SortComparison = comparison;
                    return true;

                case DFConstants.ITEMTYPE_MILESTONE:
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Items go to lists by item.Type. A habit is added to both the habit list and the today
        /// list. Any other type, including the today type string, matches no case and is dropped.
        /// </summary>
        public void AddViewModelByItem(DFAItemModel item)
        {
            switch (item.Type)
            {
                case DFConstants.ITEMTYPE_DREAM:
                    this.ViewModelListDream.Add(item);
                    return;

                case DFConstants.ITEMTYPE_HABIT:
                    this.ViewModelListHabit.Add(item);
                    this.ViewModelListToday.Add(item);
                    return;

                case DFConstants.ITEMTYPE_TASK:
                    this.ViewModelListTask.Add(item);
                    return;

                case DFConstants.ITEMTYPE_MILESTONE:
                    this.ViewModelListMilestone.Add(item);
                    return;
            }
        }

        /// <summary>
        /// Mirrors AddViewModelByItem: the type is read from viewModel.Item.Type, and a habit is
        /// removed from both the habit and the today lists.
        /// </summary>
        public void Remove(DFAItemViewModel viewModel)
        {
            switch (viewModel.Item.Type)
            {
                case DFConstants.ITEMTYPE_DREAM:
                    this.ViewModelListDream.Remove(viewModel);
                    return;

                case DFConstants.ITEMTYPE_HABIT:
                    this.ViewModelListHabit.Remove(viewModel);
                    this.ViewModelListToday.Remove(viewModel);
                    return;

                case DFConstants.ITEMTYPE_TASK:
                    this.ViewModelListTask.Remove(viewModel);
                    return;

                case DFConstants.ITEMTYPE_MILESTONE:
                    this.ViewModelListMilestone.Remove(viewModel);
                    return;
            }
        }


        /// <summary>
        /// idItem is passed unchanged to the chosen list and defaults to null. An unknown type
        /// returns null rather than an empty collection.
        /// </summary>
        public ObservableCollection<DFAItemViewModel> GetViewModelList(string type, string idItem = null)
        {
            switch (type)
            {
                case DFConstants.ITEMTYPE_TODAY:
                    return this.ViewModelListToday.GetViewModelList(idItem);

                case DFConstants.ITEMTYPE_DREAM:
                    return this.ViewModelListDream.GetViewModelList(idItem);

                case DFConstants.ITEMTYPE_HABIT:
                    return this.ViewModelListHabit.GetViewModelList(idItem);

                case DFConstants.ITEMTYPE_TASK:
                    return this.ViewModelListTask.GetViewModelList(idItem);

                case DFConstants.ITEMTYPE_MILESTONE:
                    return this.ViewModelListMilestone.GetViewModelList(idItem);

                default:
                    return null;
            }

        }

        /// <summary>
        /// Unknown types count as 0.
        /// </summary>
        public int GetViewModelListCount(string type, string idItem = null)
        {
            switch (type)
            {
                case DFConstants.ITEMTYPE_TODAY:
                    return this.ViewModelListToday.GetViewModelListCount(idItem);

                case DFConstants.ITEMTYPE_DREAM:
                    return this.ViewModelListDream.GetViewModelListCount(idItem);

                case DFConstants.ITEMTYPE_HABIT:
                    return this.ViewModelListHabit.GetViewModelListCount(idItem);

                case DFConstants.ITEMTYPE_TASK:
                    return this.ViewModelListTask.GetViewModelListCount(idItem);

                case DFConstants.ITEMTYPE_MILESTONE:
                    return this.ViewModelListMilestone.GetViewModelListCount(idItem);

                default:
                    return 0;
            }

        }

        /// <summary>
        /// Unknown types report empty.
        /// </summary>
        public bool IsEmpty(string type)
        {
            switch (type)
            {
                case DFConstants.ITEMTYPE_TODAY:
                    return ViewModelListToday.IsEmpty();

                case DFConstants.ITEMTYPE_DREAM:
                    return ViewModelListDream.IsEmpty();

                case DFConstants.ITEMTYPE_HABIT:
                    return ViewModelListHabit.IsEmpty();

                case DFConstants.ITEMTYPE_TASK:
                    return ViewModelListTask.IsEmpty();

                case DFConstants.ITEMTYPE_MILESTONE:
                    return ViewModelListMilestone.IsEmpty();

                default:
                    return true;
            }
        }

        /// <summary>
        /// Each list is asked separately, not through a short-circuit, so every list is cleared
        /// even after one reports true. The result is true if any list reported true.
        /// </summary>
        public bool UnSelectAll()
        {
            bool res = false;
            
            if (ViewModelListToday.UnSelectAll())
            {
                res = true;
            }

            if (ViewModelListDream.UnSelectAll())
            {
                res = true;
            }

            if (ViewModelListHabit.UnSelectAll())
            {
                res = true;
            }

            if (ViewModelListTask.UnSelectAll())
            {
                res = true;
            }

            if (ViewModelListMilestone.UnSelectAll())
            {
                res = true;
            }

            return res;
        }

        /// <summary>
        /// The same resynchronize flag goes to all five lists. It is true only when ShowDetail had
        /// been off and was turned back on here.
        /// </summary>
        public void ResetViewStatus()
        {
            bool resychronize = false;

            if(!ShowDetail)
            {
                ShowDetail = true;
                resychronize = true;
            }

            ViewModelListToday.ResetViewStatus(resychronize);
            ViewModelListDream.ResetViewStatus(resychronize);
            ViewModelListHabit.ResetViewStatus(resychronize);
            ViewModelListTask.ResetViewStatus(resychronize);
            ViewModelListMilestone.ResetViewStatus(resychronize);
        }

        /// <summary>
        /// Unknown types return null.
        /// </summary>
        public DFAItemViewModel GetViewModelById(string type, string id)
        {

            switch (type)
            {
                case DFConstants.ITEMTYPE_TODAY:
                    return this.ViewModelListToday.GetViewModelById(id);

                case DFConstants.ITEMTYPE_DREAM:
                    return this.ViewModelListDream.GetViewModelById(id);

                case DFConstants.ITEMTYPE_HABIT:
                    return this.ViewModelListHabit.GetViewModelById(id);

                case DFConstants.ITEMTYPE_TASK:
                    return this.ViewModelListTask.GetViewModelById(id);

                case DFConstants.ITEMTYPE_MILESTONE:
                    return this.ViewModelListMilestone.GetViewModelById(id);

                default:
                    return null;
            }

        }


        /// <summary>
        /// Syncs view models through DFAItemModelManager before reading the list. It then copies
        /// the passing rows into a new collection, so changes to the result do not change the
        /// stored list. Example for a task filter with both flags on: a row with Accomplished 0 and
        /// Favorite 1 is kept; a row with Accomplished 1, or with Favorite 0, is skipped.
        /// </summary>
        public ObservableCollection<DFAItemViewModel> GetVisibleViewModelList(string type)
        {
            var hideAccomplished = GetHideAccomplished(type);
            var starredOnly = GetStarredOnly(type);
            DFAItemModelManager.Instance.SyncViewModels();

            ObservableCollection<DFAItemViewModel> visibleList = new ObservableCollection<DFAItemViewModel>();
            ObservableCollection<DFAItemViewModel> list = GetViewModelList(type, null);

            for (int i = 0; i < list.Count; i++)
            {
                DFAItemViewModel viewModel = list[i];
                // Today rows are judged by the view model's Checked value; all other types are
                // judged by the item's Accomplished value.
                if(type == DFConstants.ITEMTYPE_TODAY)
                {
                    if (hideAccomplished && viewModel.Checked != 0)
                        continue;
                }
                else
                {
                    if (hideAccomplished && viewModel.Item.Accomplished != 0)
                        continue;
                }
                
                if (starredOnly && viewModel.Item.Favorite == 0)
                    continue;

                visibleList.Add(viewModel);
            }
            return visibleList;
        }

        /// <summary>
        /// Counts rows whose value is exactly 1: Checked for today, Accomplished for the rest. Both
        /// values are read from the view model. Any exception is logged and 0 is returned,
        /// including the null list that an unknown type produces, which makes the LINQ Count throw.
        /// </summary>
        public int GetCompletedViewModelListCount(string type, string idItem = null)
        {
            try
            {
                ObservableCollection<DFAItemViewModel> viewModelList = GetViewModelList(type, idItem);

                return viewModelList.Count(item =>
                {
                    return type == DFConstants.ITEMTYPE_TODAY ?
                        item.Checked.Equals(1) : item.Accomplished.Equals(1);
                });
            }
            catch (Exception e)
            {
                DFLog.W($"Exception occured in GetCompletedViewModelListCount()\n{e}");

                return 0;
            }
        }

        /// <summary>
        /// Unknown types return null.
        /// </summary>
        public ObservableCollection<DFAItemViewModel> GetSelectedViewModelList(string type)
        {
            switch (type)
            {
                case DFConstants.ITEMTYPE_TODAY:
                    return this.ViewModelListToday.GetSelectedViewModelList();

                case DFConstants.ITEMTYPE_DREAM:
                    return this.ViewModelListDream.GetSelectedViewModelList();

                case DFConstants.ITEMTYPE_HABIT:
                    return this.ViewModelListHabit.GetSelectedViewModelList();

                case DFConstants.ITEMTYPE_TASK:
                    return this.ViewModelListTask.GetSelectedViewModelList();

                case DFConstants.ITEMTYPE_MILESTONE:
                    return this.ViewModelListMilestone.GetSelectedViewModelList();

                default:
                    return null;
            }
        }

        /// <summary>
        /// Unknown types count as 0.
        /// </summary>
        public int GetSelectedViewModelCount(string type)
        {
            switch (type)
            {
                case DFConstants.ITEMTYPE_TODAY:
                    return this.ViewModelListToday.GetSelectedViewModelCount();

                case DFConstants.ITEMTYPE_DREAM:
                    return this.ViewModelListDream.GetSelectedViewModelCount();

                case DFConstants.ITEMTYPE_HABIT:
                    return this.ViewModelListHabit.GetSelectedViewModelCount();

                case DFConstants.ITEMTYPE_TASK:
                    return this.ViewModelListTask.GetSelectedViewModelCount();

                case DFConstants.ITEMTYPE_MILESTONE:
                    return this.ViewModelListMilestone.GetSelectedViewModelCount();

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Selects only rows that pass this type's hide-accomplished and starred filters, judging
        /// completion as GetVisibleViewModelList does. Rows already selected are not written
        /// again. The type must be one of the five item types, because GetViewModelList returns
        /// null otherwise.
        /// </summary>
        public void SelectAll(string type)
        {
            var hideAccomplished = GetHideAccomplished(type);
            var starredOnly = GetStarredOnly(type);

            ObservableCollection<DFAItemViewModel> list = GetViewModelList(type, null);

            for (int i = 0; i < list.Count; i++)
            {
                DFAItemViewModel viewModel = list[i];

                if (hideAccomplished && (type == DFConstants.ITEMTYPE_TODAY ? viewModel.Checked : viewModel.Item.Accomplished) != 0)
                    continue;

                if (starredOnly && viewModel.Item.Favorite == 0)
                    continue;

                if(!viewModel.Selected)
                {
                    viewModel.Selected = true;
                }
            }
        }

    }
}
