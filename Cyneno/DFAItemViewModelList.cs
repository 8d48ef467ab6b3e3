using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Cyneno
{
    /// <summary>
    /// The view models of one list type ("today" holds the habits), one per non-deleted model,
    /// kept in the order of SortComparison.
    /// </summary>
    public class DFAItemViewModelList
    {
        private static readonly Comparison<DFAItemViewModel> ByPriority = DFASortService.SortByPriorityAscending;
        private readonly string _type;
        private readonly ObservableCollection<DFAItemViewModel> _viewModels = new ObservableCollection<DFAItemViewModel>();
        private Comparison<DFAItemViewModel> _sortComparison = ByPriority;

        public DFAItemViewModelList(string type)
        {
            _type = type;
        }

        /// <summary>
        /// True while the list is sorted by something other than its priority order.
        /// </summary>
        public bool Sorting => _sortComparison != ByPriority;

        /// <summary>
        /// Applied on every GetViewModelList; null means priority order.
        /// </summary>
        public Comparison<DFAItemViewModel> SortComparison
        {
            get => _sortComparison;
            set => _sortComparison = value ?? ByPriority;
        }

        /// <summary>
        /// Adds a view model for a model not yet held; a model flagged Deleted loses its view model.
        /// </summary>
        public void Add(DFAItemModel item)
        {
            DFAItemViewModel held = FindByItem(item);
            if (item.Deleted != 0)
            {
                if (held != null)
                {
                    _viewModels.Remove(held);
                }
            }
            else if (held == null)
            {
                _viewModels.Add(new DFAItemViewModel(item) { ViewType = _type });
            }
        }

        /// <summary>
        /// Removes the view model of the same model, so a habit leaves the habit and today lists.
        /// </summary>
        public void Remove(DFAItemViewModel viewModel)
        {
            _viewModels.Remove(FindByItem(viewModel.Item));
        }

        public void ChangeEditStatusAll(bool editing)
        {
            foreach (DFAItemViewModel viewModel in _viewModels)
            {
                viewModel.Editing = editing;
            }
        }

        /// <summary>
        /// Null gives the list itself, sorted; an id gives a new list of that item's children.
        /// </summary>
        public ObservableCollection<DFAItemViewModel> GetViewModelList(string idItem)
        {
            List<DFAItemViewModel> sorted = _viewModels.OrderBy(viewModel => viewModel, Comparer<DFAItemViewModel>.Create(_sortComparison)).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                int index = _viewModels.IndexOf(sorted[i]);
                if (index != i)
                {
                    _viewModels.Move(index, i);
                }
            }
            return idItem == null ? _viewModels : new ObservableCollection<DFAItemViewModel>(_viewModels.Where(viewModel => viewModel.Iditem == idItem));
        }

        public int GetViewModelListCount(string idItem)
        {
            return idItem == null ? _viewModels.Count : _viewModels.Count(viewModel => viewModel.Iditem == idItem);
        }

        public bool IsEmpty()
        {
            return _viewModels.Count == 0;
        }

        /// <summary>
        /// Returns whether any view model was selected.
        /// </summary>
        public bool UnSelectAll()
        {
            bool changed = false;
            foreach (DFAItemViewModel viewModel in _viewModels.Where(viewModel => viewModel.Selected))
            {
                viewModel.Selected = false;
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Clears the selection; resynchronize also replaces every view model with a fresh one, so
        /// rows are built anew.
        /// </summary>
        public void ResetViewStatus(bool resynchronize)
        {
            UnSelectAll();
            if (resynchronize)
            {
                for (int i = 0; i < _viewModels.Count; i++)
                {
                    _viewModels[i] = new DFAItemViewModel(_viewModels[i].Item) { ViewType = _type };
                }
            }
        }

        public DFAItemViewModel GetViewModelById(string id)
        {
            return _viewModels.FirstOrDefault(viewModel => viewModel.Id == id);
        }

        public ObservableCollection<DFAItemViewModel> GetSelectedViewModelList()
        {
            return new ObservableCollection<DFAItemViewModel>(_viewModels.Where(viewModel => viewModel.Selected));
        }

        public int GetSelectedViewModelCount()
        {
            return _viewModels.Count(viewModel => viewModel.Selected);
        }

        private DFAItemViewModel FindByItem(DFAItemModel item)
        {
            return _viewModels.FirstOrDefault(viewModel => viewModel.Item == item);
        }
    }
}
