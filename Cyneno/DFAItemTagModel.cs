using System.Collections.Generic;
using Newtonsoft.Json;

namespace Cyneno
{
    /// <summary>
    /// Links an item (Iditem) to its category (Description). Every change of a stored field sets
    /// UpdateDBRemote, so the next upload pass sends the tag.
    /// </summary>
    public class DFAItemTagModel
    {
        private string _id, _idowner, _iditem, _idtag, _description;

        public string Id { get => _id; set => Set(ref _id, value); }
        public string Idowner { get => _idowner; set => Set(ref _idowner, value); }
        public string Iditem { get => _iditem; set => Set(ref _iditem, value); }
        public string Idtag { get => _idtag; set => Set(ref _idtag, value); }
        public string Description { get => _description; set => Set(ref _description, value); }

        /// <summary>
        /// True while the item has only a temporary id; cleared when the item gets its server id.
        /// </summary>
        [JsonIgnore]
        public bool TemporaryIditem { get; set; }

        [JsonIgnore]
        public bool UpdateDBRemote { get; set; }

        /// <summary>
        /// Takes the stored fields of a downloaded tag; the tag is then in step with the server.
        /// </summary>
        public void CopyFrom(DFAItemTagModel other)
        {
            Id = other.Id;
            Idowner = other.Idowner;
            Iditem = other.Iditem;
            Idtag = other.Idtag;
            Description = other.Description;
            UpdateDBRemote = false;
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
