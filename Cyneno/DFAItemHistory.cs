using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Cyneno
{
    /// <summary>
    /// One record per item and day (Date "yyyy-MM-dd"). Every change of a stored field sets
    /// UpdateDBRemote, so the next upload pass sends the record. Sorts by Date.
    /// </summary>
    public class DFAItemHistory : IComparable<DFAItemHistory>
    {
        private string _id, _idowner, _iditem, _date;
        private int _accomplished, _checked, _created, _deleted;

        public string Id { get => _id; set => Set(ref _id, value); }
        public string Idowner { get => _idowner; set => Set(ref _idowner, value); }
        public string Iditem { get => _iditem; set => Set(ref _iditem, value); }
        public string Date { get => _date; set => Set(ref _date, value); }
        public int Accomplished { get => _accomplished; set => Set(ref _accomplished, value); }
        public int Checked { get => _checked; set => Set(ref _checked, value); }
        public int Created { get => _created; set => Set(ref _created, value); }
        public int Deleted { get => _deleted; set => Set(ref _deleted, value); }

        /// <summary>
        /// True while the item (Iditem) has only a temporary id; the upload waits until then.
        /// </summary>
        [JsonIgnore]
        public bool TemporaryIditem => DFAItemModelManager.Instance.FindItemModelByID(Iditem)?.TemporaryID == true;

        [JsonIgnore]
        public bool UpdateDBRemote { get; set; }

        /// <summary>
        /// Takes the stored fields of a downloaded record; the record is then in step with the server.
        /// </summary>
        public void CopyFrom(DFAItemHistory other)
        {
            Id = other.Id;
            Idowner = other.Idowner;
            Iditem = other.Iditem;
            Date = other.Date;
            Accomplished = other.Accomplished;
            Checked = other.Checked;
            Created = other.Created;
            Deleted = other.Deleted;
            UpdateDBRemote = false;
        }

        public int CompareTo(DFAItemHistory other)
        {
            return string.CompareOrdinal(Date, other.Date);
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
