/*
 * Keeps in-memory lists of item models and their category tags, uploads locally changed entries to
 * a remote API, merges the server's lists back in, and keeps the item view model manager's
 * collections matched to the item list. The private constructor starts two repeating timers. Every
 * 5 seconds SyncViewModels rebuilds view-model membership under a lock on the instance. Every 20
 * seconds UpdateItemDB and UpdateItemTagDB upload entries flagged UpdateDBRemote and then
 * re-select from the server. A select runs only when no non-temporary entry is still flagged, so
 * pending local edits are not overwritten by server data, and the count and list queries skip
 * items marked Deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json;

using Cyneno.Modules.Auth;
using Cyneno.Modules.Data;
using Cyneno.Modules.NotificationTest;
using System.Collections.ObjectModel;



namespace Cyneno
{
    /// <summary>
    /// DFAItemModelManager is a singleton class, which plays a role of adding/deleting/updating item models from UI
    /// and is then leveraged by the associated view model manager, which finally gets bonded to a view
    /// </summary>
    public class DFAItemModelManager
    {
        /// <summary>
        /// Backing field for the lazily created singleton. Creating it also starts the two timers
        /// in the constructor.
        /// </summary>
        private static DFAItemModelManager _instance;
        /// <summary>
        /// Master list of every locally known item, including items whose Deleted flag is set. View
        /// models are matched to entries of this list by ==.
        /// </summary>
        private List<DFAItemModel> ItemList { get; set; }
        /// <summary>
        /// Master list of category tags. A tag belongs to an item when its Iditem equals the item's
        /// ValidID.
        /// </summary>
        private List<DFAItemTagModel> ItemTagList { get; set; }
        /// <summary>
        /// Staging list for one upload pass of items. UpdateItemDB fills it and clears it within
        /// the same pass.
        /// </summary>
        private List<DFAItemModel> ItemUpdateList { get; set; }
        private List<DFAItemTagModel> ItemTagUpdateList { get; set; }
        /// <summary>
        /// Set while UpdateItemDB is between its first check and its final line, including across
        /// its awaits. A timer tick or an UpdateDBNow call during that time returns at once instead
        /// of starting a second pass.
        /// </summary>
        private bool ItemDBUpdating { get; set; }
        private bool ItemTagDBUpdating { get; set; }

        /// <summary>
        /// The first access constructs the manager, and with it starts periodic view-model syncing
        /// and database uploads.
        /// </summary>
        public static DFAItemModelManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DFAItemModelManager();
                }
                return _instance;
            }
        }
        private DFAItemModelManager()
        {
            ItemList = new List<DFAItemModel>();
            ItemTagList = new List<DFAItemTagModel>();
            ItemUpdateList = new List<DFAItemModel>();
            ItemTagUpdateList = new List<DFAItemTagModel>();

            const int shortTimer = 5000;   // in milliseconds
            const int longTimer = 20000;    // in milliseconds

            // Device.StartTimer repeats for as long as the callback returns true. Both callbacks
            // always return true, so these timers never stop on their own.
            Device.StartTimer(TimeSpan.FromMilliseconds(shortTimer), OnShortTimer);
            Device.StartTimer(TimeSpan.FromMilliseconds(longTimer), OnLongTimer);
        }

        /// <summary>
        /// Linear search that returns the first tag whose Iditem equals the item's ValidID. It
        /// returns null for a null item, an item with a null ValidID, or an item with no tag.
        /// </summary>
        public DFAItemTagModel FindItemTagByItem(DFAItemModel item)
        {
            if (item == null || item.ValidID == null)
            {
                return null;
            }
            DFAItemTagModel tag = null;
            for (int i = 0; i < ItemTagList.Count; i++)
            {
                tag = ItemTagList[i];
                if (item.ValidID == tag.Iditem)
                {
                    return tag;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the description of the item's own tag, or "General" when the item has no tag.
        /// Returns null only for a null item.
        /// </summary>
        public string GetAbsoluteCategory(DFAItemModel item)
        {
            if (item == null)
            {
                return null;
            }
            if (FindItemTagByItem(item) != null)
            {
                return FindItemTagByItem(item)?.Description;
            }
            return "General";
        }
        /// <summary>
        /// When the item has a parent ID, the item is replaced by the parent before the tag lookup,
        /// so a child reports its parent's category. If no item with that ID is in ItemList, the
        /// lookup yields null and the result is "General".
        /// </summary>
        public string GetRelativeCategory(DFAItemModel item)
        {
            if (item == null)
            {
                return null;
            }
            if (item.Iditem != null)
            {
                item = FindItemModelByID(item.Iditem);
            }
            if (FindItemTagByItem(item) != null)
            {
                return FindItemTagByItem(item)?.Description;
            }
            return "General";
        }
        /// <summary>
        /// Edits the description of an existing tag, or appends a new tag to ItemTagList. Nothing
        /// is sent here; the tag reaches the server on a later tag upload pass. When no tag exists
        /// yet, DFMAuthManager's DFMUser must be set, because its Id becomes the owner.
        /// </summary>
        public void SetCategory(DFAItemModel item, string category)
        {
            if (item == null)
            {
                return;
            }
            DFAItemTagModel tag = FindItemTagByItem(item);
            if (tag != null)
            {
                if (tag.Description != category)
                {
                    tag.Description = category;
                    tag.Idtag = null;   // forcing to upsert instead of update
                }
            }
            else
            {
                DFAItemTagModel newTag = new DFAItemTagModel()
                {
                    Id = null,  // forcing to insert instead of selecting
                    Idowner = DFMAuthManager.Instance.DFMUser.Id,
                    Iditem = item.ValidID,
                    Idtag = null,   // forcing to insert instead of selecting
                    Description = category,
                    TemporaryIditem = (item.TemporaryID),
                };
                ItemTagList.Add(newTag);
            }
        }
        /// <summary>
        /// Starts the same upload-and-reselect pass as the long timer. It returns before the
        /// network work finishes, because the update methods are async void.
        /// </summary>
        public void UpdateDBNow()
        {
            UpdateItemAndTagDB();
        }
        protected bool OnLongTimer()
        {
            UpdateItemAndTagDB();
            return true;
        }
        protected bool OnShortTimer()
        {
            // Shares one monitor with the merge steps of SelectItems and SelectTags, so a
            // timer-driven rebuild on another thread does not interleave with merging server
            // results.
            lock (Instance)
            {
                SyncViewModels();
            }
            return true;
        }

        /// <summary>
        /// Compares each entry with ==. Items marked Deleted still count as contained.
        /// </summary>
        public bool Contains(DFAItemModel item)
        {
            bool toReturn = false;
            foreach (DFAItemModel inItem in ItemList)
            {
                if (inItem == item)
                {
                    toReturn = true;
                    break;
                }
            }
            return toReturn;
        }
        /// <summary>
        /// No duplicate check is made. The view models are synced immediately, so the new item
        /// appears without waiting for the 5-second timer.
        /// </summary>
        public void AddItem(DFAItemModel item)
        {
            ItemList.Add(item);
            SyncViewModels();
        }

        /// <summary>
        /// Returns the non-deleted children of the given parent ID. A null ID returns null rather
        /// than an empty list.
        /// </summary>
        public List<DFAItemModel> GetItemModelListByIditem(string idItem)
        {
            if(idItem == null)
            {
                return null;
            }
            List<DFAItemModel> toReturn = new List<DFAItemModel>();
            foreach (DFAItemModel item in ItemList)
            {
                if (item.Deleted == 0)
                {
                    if (item.Iditem == idItem)
                    {
                        toReturn.Add(item);
                    }
                }
            }
            return toReturn;
        }
        /// <summary>
        /// "today" matches items of type "today" and also every habit. For example, 2 habits and 1
        /// today item give GetCount("today") = 3. A non-null idItem restricts the count to children
        /// of that parent.
        /// </summary>
        public int GetCount(string type, string idItem = null)
        {
            int cnt = 0;
            foreach (DFAItemModel item in ItemList)
            {
                if(item.Deleted == 0)
                {
                    if (item.Type == type || (type=="today" && item.Type=="habit"))
                    {
                        if(idItem == null)
                        {
                            cnt++;
                        }
                        else
                        {
                            if(item.Iditem == idItem)
                            {
                                cnt++;
                            }
                        }
                    }
                }
            }
            return cnt;
        }
        /// <summary>
        /// Only habit, task, dream and milestone are counted. A "today" request returns 0 here,
        /// although GetCount counts habits under it. Only Accomplished == 1 counts as done. Any
        /// exception is logged and reported as 0.
        /// </summary>
        public int GetCompletedCount(string type, string idItem = null)
        {
            if (type != "habit" && type != "task" && type != "dream" && type != "milestone")
            {
                return 0;
            }
            try
            {
                return ItemList.Count(item => item.Deleted == 0
                && (idItem == null || item.Iditem == idItem)
                && item.Type == type && item.Accomplished == 1);
            }
            catch (Exception ex)
            {
                DFLog.W(string.Format("Exception occured in GetCompletedCount()\n{0}",ex));
                return 0;
            }
        }
        /// <summary>
        /// Applies the same type and parent filter as GetCount, then sorts with the model's own
        /// comparison and renumbers Priority to the sorted position. For example, three tasks with
        /// priorities 4, 7 and 9 come back with 0, 1 and 2. A milestone list with no parent is
        /// returned unsorted and its priorities are left as they are, so milestone priorities are
        /// numbered only within one parent.
        /// </summary>
        public List<DFAItemModel> GetItemModelList(string type, string idItem = null)
        {
            DFLog.W("GetItemModelList is called!! Type: " + type + " | idItem: " + idItem);

            List<DFAItemModel> toReturn = new List<DFAItemModel>();
            foreach(DFAItemModel item in ItemList)
            {
                if(item.Deleted == 0)
                {
                    if (item.Type == type || (type == "today" && item.Type == "habit"))
                    {
                        if (idItem == null)
                        {
                            toReturn.Add(item);
                        }
                        else
                        {
                            if (item.Iditem == idItem)
                            {
                                toReturn.Add(item);
                            }
                        }
                    }
                }
            }
            if (type != "milestone" || idItem != null)
            {
                toReturn.Sort();
                for (int i = 0; i < toReturn.Count; i++)
                {
                    // Assigns only when the value differs, so entries already in place do not go
                    // through the Priority setter.
                    if (toReturn[i].Priority != i)
                    {
                        toReturn[i].Priority = i;
                    }
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Both calls are async void. They run concurrently after their first await, and this
        /// method returns without waiting for either.
        /// </summary>
        private void UpdateItemAndTagDB()
        {

            UpdateItemDB();
            UpdateItemTagDB();
        }
        /// <summary>
        /// Runs in two phases. First it collects flagged tags that are not temporary into the
        /// staging list; then it uploads them one at a time, awaiting each. A tag's flag is cleared
        /// only on success, so a failed tag stays flagged and is retried on the next pass.
        /// </summary>
        private async void UpdateItemTagDB()
        {
            if (ItemTagDBUpdating)
            {
                return;
            }
            ItemTagDBUpdating = true;
            DFAItemTagModel tag = null;
            for (int i = 0; i < ItemTagList.Count; i++)
            {
                tag = ItemTagList[i];
                // The Contains check keeps a tag from being queued twice.
                if (tag.UpdateDBRemote && !ItemTagUpdateList.Contains(tag))
                {
                    if (!tag.TemporaryIditem)
                    {
                        ItemTagUpdateList.Add(tag);
                    }
                }
            }
            for (int i = 0; i < ItemTagUpdateList.Count; i++)
            {
                tag = ItemTagUpdateList[i];
                if (tag.UpdateDBRemote)
                {
                    if (await InsertOrUpdateItemTag(tag))
                    {
                        tag.UpdateDBRemote = false;
                    }
                }
            }
            ItemTagUpdateList.Clear();
            // Not awaited, so the busy flag is cleared while the select may still be running.
            // SelectTags does nothing if any tag is still flagged, for example after a failed
            // upload.
            SelectTags();
            ItemTagDBUpdating = false;
        }
        /// <summary>
        /// Mirrors UpdateItemTagDB for items. A successful upload also writes the server's ID and
        /// timestamps back into the item through InsertOrUpdateItem.
        /// </summary>
        private async void UpdateItemDB()
        {
            if (ItemDBUpdating)
            {
                return;
            }
            ItemDBUpdating = true;
            DFAItemModel item = null;
            for (int i = 0; i < ItemList.Count; i++)
            {
                item = ItemList[i];
                if (item.UpdateDBRemote && !ItemUpdateList.Contains(item))
                {
                    if (!item.TemporaryIditem)
                    {
                        ItemUpdateList.Add(item);
                    }
                }
            }
            for (int i = 0; i < ItemUpdateList.Count; i++)
            {
                item = ItemUpdateList[i];
                if (item.UpdateDBRemote)
                {
                    if(await InsertOrUpdateItem(item))
                    {
                        item.UpdateDBRemote = false;
                    }
                }
            }
            ItemUpdateList.Clear();
            SelectItems();
            ItemDBUpdating = false;
        }
        /// <summary>
        /// In three steps. First, an item whose parent ID no longer resolves to any entry of
        /// ItemList is fixed: milestones are marked deleted and other types are detached.
        /// FindItemModelByID also finds deleted items, so a child of a parent still in the list is
        /// left alone. Second, every item, including deleted ones, is handed to the view model
        /// manager. Third, view models whose item has left ItemList are pruned for each of the five
        /// type lists.
        /// </summary>
        public void SyncViewModels()
        {
            for (int i = 0; i < ItemList.Count; i++)
            {
                DFAItemModel itemModel = ItemList[i];
                if (itemModel.Iditem != null && FindItemModelByID(itemModel.Iditem) == null)
                {
                    if (itemModel.Type == "milestone")
                    {
                        itemModel.Deleted = 1;  // milestone will always be deleted along with its dream
                    }
                    else
                    {
                        itemModel.Iditem = null;    // detach
                    }
                }
            }
            for (int i = 0; i < ItemList.Count; i++)
            {
                DFAItemModel itemModel = ItemList[i];
                DFAItemViewModelManager.Instance.AddViewModelByItem(itemModel);
            }
            // Deleted items stay in ItemList, so these calls drop only view models whose item was
            // removed from the list itself, for example after ClearItemAndTag.
            RemoveDeletedViewModels("today");
            RemoveDeletedViewModels("dream");
            RemoveDeletedViewModels("habit");
            RemoveDeletedViewModels("task");
            RemoveDeletedViewModels("milestone");
        }
        /// <summary>
        /// Compares every view model of the type with every item by ==. Candidates are gathered
        /// first and removed afterwards, so the index scan over the view model list is not
        /// disturbed if Remove changes that list.
        /// </summary>
        private void RemoveDeletedViewModels(string type)
        {
            ObservableCollection<DFAItemViewModel> OVMItemList;
            ObservableCollection<DFAItemViewModel> OVMDeleteItemList;
            OVMDeleteItemList = new ObservableCollection<DFAItemViewModel>();
            OVMItemList = DFAItemViewModelManager.Instance.GetViewModelList(type); 
            for (int i = 0; i < OVMItemList.Count; i++)
            {
                bool found = false;
                for (int j = 0; j < ItemList.Count; j++)
                {
                    if (OVMItemList[i].Item == ItemList[j])
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    OVMDeleteItemList.Add(OVMItemList[i]);
                }
            }
            foreach (DFAItemViewModel viewModel in OVMDeleteItemList)
            {
                if (OVMItemList.Contains(viewModel))
                {
                    DFAItemViewModelManager.Instance.Remove(viewModel);
                }
            }
        }
        /// <summary>
        /// Returns the first item whose ValidID equals id, including items marked Deleted, or null
        /// when none matches.
        /// </summary>
        public DFAItemModel FindItemModelByID(string id)
        {
            DFAItemModel model = null;
            for (int i = 0; i < ItemList.Count; i++)
            {
                DFAItemModel inModel = ItemList[i];
                if (inModel.ValidID == id)
                {
                    model = inModel;
                    break;
                }
            }
            return model;
        }

        /// <summary>
        /// Posts the serialized tag and reports success only when the response holds a tag with a
        /// non-null Id; that Id is copied onto the local tag. Every other outcome returns false,
        /// including a temporary item, no signed-in account, or any exception from the request or
        /// JSON parsing. The tag then stays flagged for the next pass.
        /// </summary>
        private async Task<bool> InsertOrUpdateItemTag(DFAItemTagModel tag)
        {
            try
            {
                if (tag.TemporaryIditem)
                {
                    return false;
                }
                if (DFMAuthManager.Instance.DFMAccount == null)
                {
                    return false;
                }
                DFMAuthOAuth2Request request = new DFMAuthOAuth2Request("POST", new Uri(DFMAuthConstants.APIRoot + DFMAuthConstants.ItemTagInsertOrUpdate), null, DFMAuthManager.Instance.DFMAccount);
                request.SetRequestBody(JsonConvert.SerializeObject(tag));
                string contents = await (await request.GetResponseAsync()).GetResponseTextAsync();
                DFAItemTagModel returnObject = JsonConvert.DeserializeObject<DFAItemTagModel>(contents);
                if (returnObject != null && returnObject.Id != null)
                {
                    tag.Id = returnObject.Id;
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                e.ToString();
                return false;
            }
        }

        /// <summary>
        /// Same contract as InsertOrUpdateItemTag. On success the item takes the server's ID and
        /// registration and update timestamps, and its TemporaryID is cleared.
        /// </summary>
        private async Task<bool> InsertOrUpdateItem(DFAItemModel item)
        {
            try
            {
                if (item.TemporaryIditem)
                {
                    return false;
                }
                if (DFMAuthManager.Instance.DFMAccount == null)
                {
                    return false;
                }
                DFMAuthOAuth2Request request = new DFMAuthOAuth2Request("POST", new Uri(DFMAuthConstants.APIRoot + DFMAuthConstants.ItemInsertOrUpdate), null, DFMAuthManager.Instance.DFMAccount);
                request.SetRequestBody(JsonConvert.SerializeObject(item));
                string contents = await (await request.GetResponseAsync()).GetResponseTextAsync();

                DFAItemModel returnObject = JsonConvert.DeserializeObject<DFAItemModel>(contents);
                if (returnObject != null && returnObject.ValidID != null)
                {
                    item.Id = returnObject.ValidID;
                    item.TemporaryID = false;
                    item.Dateregistered = returnObject.Dateregistered;
                    item.Dateupdated = returnObject.Dateupdated;
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                e.ToString();
                return false;
            }
        }

        /// <summary>
        /// Runs both selects concurrently and returns true whatever they report.
        /// </summary>
        public async Task<bool> SelectItemAndTag()
        {
            await Task.WhenAll(SelectItems(), SelectTags());
            return true;
        }

        /// <summary>
        /// Empties all four lists, then syncs, which removes every view model because none can
        /// match an empty ItemList. There is no await, so the method runs synchronously.
        /// </summary>
        public async Task<bool> ClearItemAndTag()
        {
            ItemList.Clear();
            ItemTagList.Clear();
            ItemUpdateList.Clear();
            ItemTagUpdateList.Clear();
            SyncViewModels();
            return true;
        }



        /// <summary>
        /// Returns false without a request while any non-temporary tag has unsent changes, or when
        /// no account is signed in. Otherwise it fetches all tags and, under the shared lock,
        /// merges them by Id: a matching local tag copies the server's values, and an unknown tag
        /// is appended. Local tags missing from the server are kept. An exception still returns
        /// true.
        /// </summary>
        private async Task<bool> SelectTags()
        {
            try
            {
                bool allSync = true;
                for (int i = 0; i < ItemTagList.Count; i++)
                {
                    if (!ItemTagList[i].TemporaryIditem)
                    {
                        if (ItemTagList[i].UpdateDBRemote)
                        {
                            allSync = false;
                        }
                    }
                }
                if (!allSync)
                {
                    return false;
                }
                if (DFMAuthManager.Instance.DFMAccount == null)
                {
                    return false;
                }
                DFMAuthOAuth2Request request = new DFMAuthOAuth2Request("POST", new Uri(DFMAuthConstants.APIRoot + DFMAuthConstants.ItemTagSelect), null, DFMAuthManager.Instance.DFMAccount);
                string contents = await (await request.GetResponseAsync()).GetResponseTextAsync();

                lock (Instance)
                {
                    List<DFAItemTagModel> returnObjects = JsonConvert.DeserializeObject<List<DFAItemTagModel>>(contents);
                    bool bFound = false;
                    DFAItemTagModel targetTag = null;

                    if (returnObjects != null)
                    {
                        for (int i = 0; i < returnObjects.Count; i++)
                        {
                            targetTag = returnObjects[i];
                            // Cleared before the merge, so a tag appended from the server is not
                            // picked up by the next upload pass as a local change.
                            targetTag.UpdateDBRemote = false;
                            bFound = false;
                            for (int j = 0; j < ItemTagList.Count; j++)
                            {
                                DFAItemTagModel tagModel = ItemTagList[j];
                                if (targetTag.Id == tagModel.Id)
                                {
                                    bFound = true;
                                    tagModel.CopyFrom(targetTag);
                                    targetTag.UpdateDBRemote = false;
                                    break;
                                }
                            }

                            if (!bFound)
                            {
                                ItemTagList.Add(targetTag);
                                targetTag.UpdateDBRemote = false;
                            }
                        }
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                e.ToString();
                return true;
            }


        }


        /// <summary>
        /// Same gating and merge as SelectTags, but it matches items by ValidID. It ends with
        /// SyncViewModels inside the lock, so newly fetched items get view models at once.
        /// </summary>
        private async Task<bool> SelectItems()
        {
            try
            {
                bool allSync = true;
                for(int i=0;i<ItemList.Count;i++)
                {
                    if (!ItemList[i].TemporaryIditem)
                    {
                        if (ItemList[i].UpdateDBRemote)
                        {
                            allSync = false;
                        }
                    }
                }
                if (!allSync)
                {
                    return false;
                }
                if (DFMAuthManager.Instance.DFMAccount == null)
                {
                    return false;
                }
                DFMAuthOAuth2Request request = new DFMAuthOAuth2Request("POST", new Uri(DFMAuthConstants.APIRoot + DFMAuthConstants.ItemSelect), null, DFMAuthManager.Instance.DFMAccount);
                string contents = await (await request.GetResponseAsync()).GetResponseTextAsync();
               
                lock (Instance)
                {
                    List<DFAItemModel> returnObjects = JsonConvert.DeserializeObject<List<DFAItemModel>>(contents);
                    bool bFound = false;
                    DFAItemModel targetItem = null;

                    if (returnObjects != null)
                    {
                        for (int i = 0; i < returnObjects.Count; i++)
                        {
                            targetItem = returnObjects[i];
                            targetItem.UpdateDBRemote = false;
                            bFound = false;
                            for (int j = 0; j < ItemList.Count; j++)
                            {
                                DFAItemModel itemModel = ItemList[j];
                                if (targetItem.ValidID == itemModel.ValidID)
                                {
                                    bFound = true;
                                    itemModel.CopyFrom(targetItem);
                                    targetItem.UpdateDBRemote = false;
                                    break;
                                }
                            }

                            if (!bFound)
                            {
                                ItemList.Add(targetItem);
                                targetItem.UpdateDBRemote = false;
                            }
                        }
                    }
                    SyncViewModels();
                    return true;
                }
            }
            catch (Exception e)
            {
                e.ToString();
                return true;
            }
        }


    }
}
