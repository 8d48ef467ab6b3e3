/*
 * Wraps one item model for data binding. Most properties read and write straight through to the
 * wrapped model and raise PropertyChanged under their own name, while Selected, Editing and
 * ViewType are held only in the view model. Checked is derived from the item history manager,
 * Progress is derived from the item model manager's milestone counts, and ordering uses the
 * model's own comparison.
 */
using System;
using System.ComponentModel;

namespace Cyneno
{
    /// <summary>
    /// Each view model is a representation of an item model
    /// </summary>

    public class DFAItemViewModel : INotifyPropertyChanged, IComparable<DFAItemViewModel>
    {
        /// <summary>
        /// Public field. Assigning it directly skips the Item setter, so no change notification is
        /// raised.
        /// </summary>
        public DFAItemModel _item;
        private bool _selected;
        private bool _editing;
        private string _viewType;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Orders by the wrapped models' comparison, so sorting view models matches the order
        /// GetItemModelList produces. b and both items must be non-null.
        /// </summary>
        public int CompareTo(DFAItemViewModel b)
        {
            return Item.CompareTo(b.Item);
        }
        /// <summary>
        /// Notifies only "Item". Bindings on pass-through properties such as Description receive no
        /// notification of their own when the model is swapped.
        /// </summary>
        public DFAItemModel Item
        {
            get
            {
                return _item;
            }
            set
            {
                if(_item != value)
                {
                    _item = value;

                    OnPropertyChanged("Item");
                }
            }
        }
        /// <summary>
        /// Kept private so every instance wraps a model; the pass-through getters dereference Item
        /// without a null check.
        /// </summary>
        private DFAItemViewModel()
        {
        }
        public DFAItemViewModel(DFAItemModel item)
        {
            Item = item;
        }
        /// <summary>
        /// The getter reads the model's ValidID while the setter writes its Id. This and the other
        /// pass-through setters raise PropertyChanged on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public string Id
        {
            get
            {
                return Item.ValidID;
            }
            set
            {
                Item.Id = value;
                OnPropertyChanged("Id");
            }
        }
        public string Dateregistered
        {
            get
            {
                return Item.Dateregistered;
            }
            set
            {
                Item.Dateregistered = value;
                OnPropertyChanged("Dateregistered");
            }
        }
        public string Dateupdated
        {
            get
            {
                return Item.Dateupdated;
            }
            set
            {
                Item.Dateupdated = value;
                OnPropertyChanged("Dateupdated");
            }
        }
        public string Idowner
        {
            get
            {
                return Item.Idowner;
            }
            set
            {
                Item.Idowner = value;
                OnPropertyChanged("Idowner");
            }
        }
        public string Iditem
        {
            get
            {
                return Item.Iditem;
            }
            set
            {
                Item.Iditem = value;
                OnPropertyChanged("Iditem");
            }
        }
        public string Type
        {
            get
            {
                return Item.Type;
            }
            set
            {
                Item.Type = value;
                OnPropertyChanged("Type");
            }
        }
        public string Origin
        {
            get
            {
                return Item.Origin;
            }
            set
            {
                Item.Origin = value;
                OnPropertyChanged("Origin");
            }
        }
        public int Priority
        {
            get
            {
                return Item.Priority;
            }
            set
            {
                Item.Priority = value;
                OnPropertyChanged("Priority");
            }
        }
        public string Due
        {
            get
            {
                return Item.Due;
            }
            set
            {
                Item.Due = value;
                OnPropertyChanged("Due");
            }
        }
        public string Dayofweek
        {
            get
            {
                return Item.Dayofweek;
            }
            set
            {
                Item.Dayofweek = value;
                OnPropertyChanged("Dayofweek");
            }
        }
        public string Description
        {
            get
            {
                return Item.Description;
            }
            set
            {
                Item.Description = value;
                OnPropertyChanged("Description");
            }
        }
        public string Note
        {
            get
            {
                return Item.Note;
            }
            set
            {
                Item.Note = value;
                OnPropertyChanged("Note");
            }
        }
        public int Favorite
        {
            get
            {
                return Item.Favorite;
            }
            set
            {
                Item.Favorite = value;
                OnPropertyChanged("Favorite");
            }
        }
        public int Accomplished
        {
            get
            {
                return Item.Accomplished;
            }
            set
            {
                Item.Accomplished = value;
                OnPropertyChanged("Accomplished");
            }
        }
        public int Deleted
        {
            get
            {
                return Item.Deleted;
            }
            set
            {
                Item.Deleted = value;
                OnPropertyChanged("Deleted");
            }
        }
        public int Active
        {
            get
            {
                return Item.Active;
            }
            set
            {
                Item.Active = value;
                OnPropertyChanged("Active");
            }
        }
        /// <summary>
        /// A habit is checked against DFConstants.DateTimeHabitProgress, and every other type
        /// against the current time. The history manager's answer is returned as 1 or 0, and the
        /// setter passes the new value to the history manager for the same date.
        /// </summary>
        public int Checked
        {
            get
            {
                return DFAItemHistoryManager.Instance.IsItemChecked(Item.ValidID,
                    (this.Type=="habit")?DFConstants.DateTimeHabitProgress:DateTime.Now) ? 1 : 0;
            }
            set
            {
                DFAItemHistoryManager.Instance.ProcessItemChecked(Item,
                    (this.Type == "habit") ? DFConstants.DateTimeHabitProgress : DateTime.Now, value);

                OnPropertyChanged("Checked");
            }
        }
        /// <summary>
        /// Notifies only when the value actually changes, as Editing and ViewType also do.
        /// </summary>
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    OnPropertyChanged("Selected");
                }
            }
        }

        /// <summary>
        /// Backed by the model's TempCategory, which reads and sets the item's tag in the manager's
        /// tag list.
        /// </summary>
        public string AbsoluteCategory
        {
            get
            {
                return Item.TempCategory;
            }
            set
            {
                Item.TempCategory = value;
                OnPropertyChanged("AbsoluteCategory");
            }
        }
        /// <summary>
        /// Has no setter and no PropertyChanged of its own; the value is recomputed by the model
        /// each time it is read.
        /// </summary>
        public string RelativeCategory
        {
            get
            {
                return Item.RelativeCategory;
            }
        }
        /// <summary>
        /// For a dream, returns the share of its non-deleted child milestones that are
        /// accomplished. For example, 4 milestones with 3 accomplished give 0.75. Non-dreams and
        /// dreams with no milestones give 0. The setter ignores the value and only raises
        /// PropertyChanged, so bindings read the fraction again.
        /// </summary>
        public double Progress
        {
            get
            {
                if (this.Type != "dream")
                {
                    return 0;
                }
                int milestoneCount = DFAItemModelManager.Instance.GetCount("milestone", Id);
                if(milestoneCount == 0)
                {
                    return 0;
                }
                return (double)DFAItemModelManager.Instance.GetCompletedCount("milestone",Id) / milestoneCount;
            }
            set
            {
                OnPropertyChanged("Progress");
            }
        }
        public bool Editing
        {
            get
            {
                return _editing;
            }
            set
            {
                if (_editing != value)
                {
                    _editing = value;
                    OnPropertyChanged("Editing");
                }
            }
        }
        public string ViewType
        {
            get
            {
                return _viewType;
            }
            set
            {
                if (_viewType != value)
                {
                    _viewType = value;
                    OnPropertyChanged("ViewType");
                }
            }
        }
    }
}
