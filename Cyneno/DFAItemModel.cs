using System;
using System.Collections.Generic;
using Cyneno.Modules.Data;
using Newtonsoft.Json;

namespace Cyneno
{
    /// <summary>
    /// A dream, milestone, habit or task as the server stores it. Every change of a stored field
    /// sets UpdateDBRemote, so the next upload pass sends the item.
    /// </summary>
    public class DFAItemModel : IComparable<DFAItemModel>
    {
        private string _id, _dateregistered, _dateupdated, _idowner, _iditem, _type, _origin;
        private string _due, _dayofweek, _description, _note;
        private int _priority, _favorite, _accomplished, _deleted, _active;
        private bool _temporaryID;

        public string Id { get => _id; set => Set(ref _id, value); }
        public string Dateregistered { get => _dateregistered; set => Set(ref _dateregistered, value); }
        public string Dateupdated { get => _dateupdated; set => Set(ref _dateupdated, value); }
        public string Idowner { get => _idowner; set => Set(ref _idowner, value); }
        public string Iditem { get => _iditem; set => Set(ref _iditem, value); }
        public string Type { get => _type; set => Set(ref _type, value); }
        public string Origin { get => _origin; set => Set(ref _origin, value); }
        public int Priority { get => _priority; set => Set(ref _priority, value); }
        public string Due { get => _due; set => Set(ref _due, value); }
        public string Dayofweek { get => _dayofweek; set => Set(ref _dayofweek, value); }
        public string Description { get => _description; set => Set(ref _description, value); }
        public string Note { get => _note; set => Set(ref _note, value); }
        public int Favorite { get => _favorite; set => Set(ref _favorite, value); }
        public int Accomplished { get => _accomplished; set => Set(ref _accomplished, value); }
        public int Deleted { get => _deleted; set => Set(ref _deleted, value); }
        public int Active { get => _active; set => Set(ref _active, value); }

        /// <summary>
        /// Local id of an item made on this device, used until the server's id arrives.
        /// </summary>
        [JsonIgnore]
        public string TempID { get; set; }

        /// <summary>
        /// True until the server's id arrives. Clearing it (after Id is set) moves what still points
        /// at TempID to Id: the children's Iditem, the item's tag and its day records.
        /// </summary>
        [JsonIgnore]
        public bool TemporaryID
        {
            get => _temporaryID;
            set
            {
                if (_temporaryID && !value && Id != null && TempID != null)
                {
                    // ValidID is still TempID here, so the tag is found by it.
                    DFAItemTagModel tag = DFAItemModelManager.Instance.FindItemTagByItem(this);
                    if (tag != null)
                    {
                        tag.Iditem = Id;
                        tag.TemporaryIditem = false;
                    }
                    DFAItemModelManager.Instance.GetItemModelListByIditem(TempID).ForEach(child => child.Iditem = Id);
                    DFAItemHistoryManager.Instance.GetItemHistoryListByIditem(TempID).ForEach(history => history.Iditem = Id);
                }
                _temporaryID = value;
            }
        }

        /// <summary>
        /// The id used everywhere: TempID while the id is temporary, then the server's Id.
        /// </summary>
        [JsonIgnore]
        public string ValidID => TemporaryID ? TempID : Id;

        /// <summary>
        /// True while the parent (Iditem) has only a temporary id; the upload waits until then.
        /// </summary>
        [JsonIgnore]
        public bool TemporaryIditem => DFAItemModelManager.Instance.FindItemModelByID(Iditem)?.TemporaryID == true;

        [JsonIgnore]
        public bool UpdateDBRemote { get; set; }

        /// <summary>
        /// The category, stored as the item's tag. Category, TempCategory and AbsoluteCategory are
        /// one value; RelativeCategory is the parent's category.
        /// </summary>
        [JsonIgnore]
        public string Category
        {
            get => AbsoluteCategory;
            set => DFAItemModelManager.Instance.SetCategory(this, value);
        }

        [JsonIgnore]
        public string TempCategory
        {
            get => Category;
            set => Category = value;
        }

        [JsonIgnore]
        public string AbsoluteCategory => DFAItemModelManager.Instance.GetAbsoluteCategory(this);

        [JsonIgnore]
        public string RelativeCategory => DFAItemModelManager.Instance.GetRelativeCategory(this);

        public int CompareTo(DFAItemModel other)
        {
            return Priority.CompareTo(other.Priority);
        }

        /// <summary>
        /// Takes the stored fields of a downloaded item; the item is then in step with the server.
        /// </summary>
        public void CopyFrom(DFAItemModel other)
        {
            Id = other.Id;
            Dateregistered = other.Dateregistered;
            Dateupdated = other.Dateupdated;
            Idowner = other.Idowner;
            Iditem = other.Iditem;
            Type = other.Type;
            Origin = other.Origin;
            Priority = other.Priority;
            Due = other.Due;
            Dayofweek = other.Dayofweek;
            Description = other.Description;
            Note = other.Note;
            Favorite = other.Favorite;
            Accomplished = other.Accomplished;
            Deleted = other.Deleted;
            Active = other.Active;
            UpdateDBRemote = false;
        }

        /// <summary>
        /// Fills a new item from a 1-tap template. Ids and owner are the caller's; TempID must be
        /// set first, since the category is stored as a tag keyed by it.
        /// </summary>
        public void CopyFromWizard(DFMDataWizardItemViewModel wizard)
        {
            Type = wizard.Type;
            Origin = "wizard";
            Priority = wizard.Priority;
            Due = wizard.Due;
            Dayofweek = wizard.Dayofweek;
            Description = wizard.Description;
            Note = wizard.Note;
            Favorite = wizard.Favorite;
            Accomplished = wizard.Accomplished;
            Deleted = wizard.Deleted;
            Active = wizard.Active;
            Category = wizard.Category;
        }

        private void Set<T>(ref T field, T value)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                UpdateDBRemote = true;
            }
        }
    }
}
