/*
 * Keeps an in-memory list of per-item, per-day history records for tasks and habits. The list is
 * updated as items are checked or added, pushed to a remote API on a repeating timer, and then
 * refreshed from the server. Check and add events change ItemHistoryList. UpdateItemHistory stages
 * records flagged UpdateDBRemote, posts each one through InsertOrUpdateItemHistory, then calls
 * SelectItemHistory, which merges the server's list back in by Id. The remaining methods build
 * statistics (counts, ratios, streaks, perfect-day codes, weekly task groups) by combining that
 * list with item models from DFAItemModelManager and schedule checks from DFAHabitService. Dates
 * are stored and matched as "yyyy-MM-dd" strings, and most lookups ignore records whose Deleted is
 * non-zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Newtonsoft.Json;
using Xamarin.Auth;
using Cyneno.Modules.Data;
using Cyneno.Modules.Utility;
using Cyneno.Modules.Auth;
using System.Threading.Tasks;
using Cyneno.Modules.NotificationTest;

namespace Cyneno
{
    /// <summary>
    /// Singleton reached through Instance. Constructing it starts the repeating timers, so the
    /// first access to Instance is what begins the periodic sync.
    /// </summary>
    public class DFAItemHistoryManager
    {
        private static DFAItemHistoryManager _instance = null;
        public static DFAItemHistoryManager Instance
        {
            get
            {
                // Created lazily on first access; every later access returns the same object.
                if (_instance == null)
                {
                    _instance = new DFAItemHistoryManager();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Working set of history records, both locally created and merged from the server. Every
        /// lookup below scans it from start to end.
        /// </summary>
        private List<DFAItemHistory> ItemHistoryList { get; set; }
        /// <summary>
        /// Staging list that is filled at the start of each UpdateItemHistory pass and emptied once
        /// that pass has posted its records.
        /// </summary>
        private List<DFAItemHistory> ItemHistoryUpdateList { get; set; }
        /// <summary>
        /// Set for the whole duration of an async update pass. A timer tick or an UpdateDBNow call
        /// that arrives during the pass's awaits sees it set and returns without starting a second
        /// pass.
        /// </summary>
        bool ItemHistoryDBUpdating { get; set; }

        DFAItemHistoryManager()
        {
            ItemHistoryList = new List<DFAItemHistory>();
            ItemHistoryUpdateList = new List<DFAItemHistory>();

            // Device.StartTimer keeps firing for as long as its callback returns true. Both
            // callbacks return true, so both timers run for the lifetime of the app. The 20-second
            // timer is the one that drives the sync.
            Device.StartTimer(TimeSpan.FromMilliseconds(5000), OnShortTimer);
            Device.StartTimer(TimeSpan.FromMilliseconds(20000), OnLongTimer);
        }

        /// <summary>
        /// UpdateItemHistory is async void, so this returns at the pass's first await, before the
        /// sync finishes. Overlapping ticks are held off by ItemHistoryDBUpdating.
        /// </summary>
        protected bool OnLongTimer()
        {
            UpdateItemHistory();
            return true;
        }
        /// <summary>
        /// Runs the same sync pass on demand. The caller cannot await it, and if a pass is already
        /// running this call does nothing.
        /// </summary>
        public void UpdateDBNow()
        {
            UpdateItemHistory();
        }

        protected bool OnShortTimer()
        {
            return true;
        }

        /// <summary>
        /// Records a check state for a task or a habit on the given day; other item types are
        /// ignored. It finds or creates the single record for that item and day string. A task's
        /// status goes into Accomplished and a habit's status into Checked. Records created here
        /// carry the signed-in user's id as owner.
        /// </summary>
        public void ProcessItemChecked(DFAItemModel itemModel, DateTime date, int status)
        {
            if (itemModel.Type != "task" && itemModel.Type != "habit") return;

            // Uses the same "yyyy-MM-dd" format as every other Date comparison in this class, so
            // string equality means same calendar day.
            string stringDate = date.ToString("yyyy-MM-dd");

            // The lookup skips deleted records, so if only a deleted record exists for that day, a
            // fresh one is appended instead of reviving it.
            DFAItemHistory itemHistory = GetHistoryItemByIditemAndDate(itemModel.ValidID, stringDate);
            // Null is also returned when ValidID is blank. In that case a record with that blank
            // Iditem is appended, and the dictionary builders later skip it.
            if (itemHistory == null)
            {
                itemHistory = new DFAItemHistory
                {
                    Idowner = DFMAuthManager.Instance.DFMUser.Id,
                    Date = stringDate,
                    Iditem = itemModel.ValidID,
                };
                ItemHistoryList.Add(itemHistory);
            }

            if (itemModel.Type == "task")
            {
                itemHistory.Accomplished = status;
            }
            else if (itemModel.Type == "habit")
            {
                DFMUtilityLog.LogLine(
                    $"******* (Robin) Today Checked : {itemHistory.Id} {itemModel.ValidID} {itemHistory.Checked} -> {status}");
                itemHistory.Checked = status;
            }
        }

        /// <summary>
        /// Only tasks are recorded. Unlike ProcessItemChecked, this does not look for an existing
        /// same-day record first; it appends a new record dated today with Created = 1.
        /// NumTaskAdded counts these Created flags.
        /// </summary>
        public void ProcessItemAdded(DFAItemModel itemModel)
        {
            if (itemModel.Type == "task")
            {
                DFAItemHistory itemHistory = new DFAItemHistory
                {
                    Idowner = DFMAuthManager.Instance.DFMUser.Id,
                    Date = (DateTime.Now).ToString("yyyy-MM-dd"),
                    Iditem = itemModel.ValidID,
                    Created = 1
                };
                ItemHistoryList.Add(itemHistory);
            }
        }

        /// <summary>
        /// Returns the first non-deleted record matching both item id and date string, or null. A
        /// blank id returns null straight away, so records with a blank Iditem are never matched
        /// here.
        /// </summary>
        private DFAItemHistory GetHistoryItemByIditemAndDate(string idItem, string date)
        {
            // idItem이 null인 DFAItemHistory가 있을 수 있다...!
            if (string.IsNullOrWhiteSpace(idItem)) return null;

            try
            {
                // List.Find scans in list order and yields null when nothing matches, so with
                // duplicates the earliest added record is the one returned.
                return ItemHistoryList.Find(history => (history.Iditem == idItem) && (history.Date == date) && (history.Deleted == 0));   
            }
            catch (Exception e)
            {
                DFLog.W(string.Format("Exception occured in {0}.GetHistoryItemByIditemAndDate()\n{1}", nameof(GetType), e));
                return null;
            }
        }

        /// <summary>
        /// Builds extraDays + 1 groups, starting with today and walking one day back per group. For
        /// example, extraDays = 2 gives today, yesterday and the day before, in that order. Each
        /// group lists the non-deleted habits scheduled on that day with their Checked value, or 0
        /// when there is no record. If an exception occurs, the groups built so far are returned.
        /// </summary>
        public List<DFCHabitsCompletedHistoryGroup> GetTodayHistoriesForStats(uint extraDays)
        {
            DateTime today = DateTime.Today;
            List<DFCHabitsCompletedHistoryGroup> resultHistories = new List<DFCHabitsCompletedHistoryGroup>();
            try
            {
                List<DFAItemModel> habits = DFAItemModelManager.Instance.GetItemModelList("habit")
                    .Where(habit => habit.Deleted == 0).ToList();
                // The map is built once before the loop, so each habit-day lookup is two key
                // lookups instead of a full scan of ItemHistoryList.
                Dictionary<string, Dictionary<string, DFAItemHistory>> historyDic = GetItemHistoryDictionaryGroupedByDateAndIditem();
                // Inclusive bound, so extraDays = 0 still yields one group for today.
                for (int i = 0; i <= extraDays; i++)
                {
                    DateTime date = today.AddDays(-i);
                    string stringDate = date.ToString("yyyy-MM-dd");

                    DFCHabitsCompletedHistoryGroup histories = new DFCHabitsCompletedHistoryGroup(date, new List<DFCHabitsCompletedHistoryModel>());
                    foreach (DFAItemModel habit in habits)
                        if (DFAHabitService.IsHabitScheduled(habit, date))
                        {
                            DFCHabitsCompletedHistoryModel history = new DFCHabitsCompletedHistoryModel
                            {
                                Text = habit.Description,
                                Checked = historyDic.ContainsKey(stringDate) ?
                                    (historyDic[stringDate].ContainsKey(habit.ValidID) ?
                                    historyDic[stringDate][habit.ValidID].Checked : 0) : 0
                            };
                            histories.Add(history);
                        }
                    
                    // Subtracting h1 from h2 orders higher Checked values first, so checked habits
                    // appear before unchecked ones in each group.
                    histories.Sort((DFCHabitsCompletedHistoryModel h1, DFCHabitsCompletedHistoryModel h2) => h2.Checked - h1.Checked);

                    resultHistories.Add(histories);
                }
                return resultHistories;
            }
            catch (Exception e)
            {
                DFLog.W(string.Format("Exception occured in GetTodayHistoriesForStats()\n{0}", e));
                return resultHistories;
            }
        }

        /// <summary>
        /// Builds a map from item id to a map from date string to record. Deleted records, and
        /// records with a blank id or date, are skipped.
        /// </summary>
        public Dictionary<string, Dictionary<string, DFAItemHistory>> GetItemHistoryDictionaryGroupedByIditemAndDate()
        {
            Dictionary<string, Dictionary<string, DFAItemHistory>> itemHistoryDictionary = new Dictionary<string, Dictionary<string, DFAItemHistory>>();
            foreach (DFAItemHistory itemHistory in ItemHistoryList)
            {
                if (itemHistory.Deleted == 0)
                {
                    string idItem = itemHistory.Iditem;
                    if (string.IsNullOrWhiteSpace(idItem)) continue;

                    string date = itemHistory.Date;
                    if (string.IsNullOrWhiteSpace(date)) continue;

                    if (itemHistoryDictionary.ContainsKey(idItem) == false)
                    {
                        itemHistoryDictionary.Add(idItem, new Dictionary<string, DFAItemHistory>());
                    }
                    // A second record for the same item and day is logged, and then the earlier
                    // entry is removed so that Add cannot throw on the existing key. The record
                    // that comes later in ItemHistoryList is the one kept.
                    if (itemHistoryDictionary[idItem].ContainsKey(date))
                    {
                        DFLog.W(string.Format("Id: {0} | checked: {1}       Duplicate!!!!", itemHistoryDictionary[idItem][date].Id, itemHistoryDictionary[idItem][date].Checked));
                        DFLog.W(string.Format("itemHistory   Id: {0} | checked: {1}       Duplicate!!!!", itemHistoryDictionary[idItem][date].Id, itemHistoryDictionary[idItem][date].Checked));
                        itemHistoryDictionary[idItem].Remove(date);
                    }
                    itemHistoryDictionary[idItem].Add(date, itemHistory);
                }
            }
            return itemHistoryDictionary;
        }

        /// <summary>
        /// Same skip and replace rules as the item-first map, but keyed by date first. The stats
        /// methods use this order to fetch one day's records for many habits.
        /// </summary>
        public Dictionary<string, Dictionary<string, DFAItemHistory>> GetItemHistoryDictionaryGroupedByDateAndIditem()
        {
            Dictionary<string, Dictionary<string, DFAItemHistory>> itemHistoryDictionary = new Dictionary<string, Dictionary<string, DFAItemHistory>>();
            
            foreach (DFAItemHistory itemHistory in ItemHistoryList)
            {
                if (itemHistory.Deleted == 0)
                {
                    string stringDate = itemHistory.Date;
                    if (string.IsNullOrWhiteSpace(stringDate)) continue;

                    string idItem = itemHistory.Iditem;
                    if (string.IsNullOrWhiteSpace(idItem)) continue;

                    if (itemHistoryDictionary.ContainsKey(stringDate) == false)
                    {
                        itemHistoryDictionary.Add(stringDate, new Dictionary<string, DFAItemHistory>());
                    }
                    if (itemHistoryDictionary[stringDate].ContainsKey(idItem))
                    {
                        DFLog.W(string.Format("Id: {0} | checked: {1}       Duplicate!!!!", itemHistoryDictionary[stringDate][idItem].Id, itemHistoryDictionary[stringDate][idItem].Checked));
                        DFLog.W(string.Format("itemHistory   Id: {0} | checked: {1}       Duplicate!!!!", itemHistoryDictionary[stringDate][idItem].Id, itemHistoryDictionary[stringDate][idItem].Checked));
                        itemHistoryDictionary[stringDate].Remove(idItem);
                    }
                    itemHistoryDictionary[stringDate].Add(idItem, itemHistory);
                }
            }
            return itemHistoryDictionary;
        }

        /// <summary>
        /// Returns null only for a null id. Otherwise it returns a new list, possibly empty, of the
        /// non-deleted records for that item in list order, so callers can sort it without touching
        /// ItemHistoryList.
        /// </summary>
        public List<DFAItemHistory> GetItemHistoryListByIditem(string idItem)
        {
            if (idItem == null)
            {
                return null;
            }

            List<DFAItemHistory> listToReturn = new List<DFAItemHistory>();
            foreach (DFAItemHistory itemHistory in ItemHistoryList)
            {
                if (itemHistory.Deleted == 0 && itemHistory.Iditem == idItem)
                {
                    listToReturn.Add(itemHistory);
                }
            }

            return listToReturn;
        }

        /// <summary>
        /// Produces the same item-then-date map as GetItemHistoryDictionaryGroupedByIditemAndDate,
        /// with identical skipping and later-record-wins handling of duplicates.
        /// </summary>
        public Dictionary<string, Dictionary<string, DFAItemHistory>> GetItemHistoryDictionaryClassifiedByIditemAndDate()
        {
            Dictionary<string, Dictionary<string, DFAItemHistory>> itemHistoryDictionary = new Dictionary<string, Dictionary<string, DFAItemHistory>>();
            
            foreach (DFAItemHistory itemHistory in ItemHistoryList)
            {
                if (itemHistory.Deleted == 0)
                {
                    string idItem = itemHistory.Iditem;
                    if (string.IsNullOrWhiteSpace(idItem)) continue;

                    string stringDate = itemHistory.Date;
                    if (string.IsNullOrWhiteSpace(stringDate)) continue;

                    if (itemHistoryDictionary.ContainsKey(idItem) == false)
                    {
                        itemHistoryDictionary.Add(idItem, new Dictionary<string, DFAItemHistory>());
                    }
                    if (itemHistoryDictionary[idItem].ContainsKey(stringDate))
                    {
                        DFLog.W(string.Format("Id: {0} | checked: {1}       Duplicate!!!!", itemHistoryDictionary[idItem][stringDate].Id, itemHistoryDictionary[idItem][stringDate].Checked));
                        DFLog.W(string.Format("itemHistory   Id: {0} | checked: {1}       Duplicate!!!!", itemHistoryDictionary[idItem][stringDate].Id, itemHistoryDictionary[idItem][stringDate].Checked));
                        itemHistoryDictionary[idItem].Remove(stringDate);
                    }
                    itemHistoryDictionary[idItem].Add(stringDate, itemHistory);
                }
            }
            return itemHistoryDictionary;
        }

        #region Weekly task count
        /// <summary>
        /// Raised with the new value whenever MaximumWeeklyTaskCount actually changes.
        /// </summary>
        public event EventHandler<DFCIntEventArgs> MaximumWeeklyTaskCountChanged;

        /// <summary>
        /// Starts at -1. Because the setter ignores equal values, assigning -1 before any other
        /// value raises no event.
        /// </summary>
        int _maximumWeeklyTaskCount = -1;
        public int MaximumWeeklyTaskCount
        {
            get { return _maximumWeeklyTaskCount; }
            set
            {
                // Returning early on an unchanged value means listeners are notified only of real
                // changes.
                if (value == _maximumWeeklyTaskCount) return;

                _maximumWeeklyTaskCount = value;
                MaximumWeeklyTaskCountChanged?.Invoke(this, new DFCIntEventArgs(_maximumWeeklyTaskCount));
            }
        }

        /// <summary>
        /// Creates `weeks` groups, where index 0 is the week containing today and each higher index
        /// is one week earlier. It then places each completed task's latest history date into its
        /// week and sorts each week newest first. If an exception occurs, whatever groups exist at
        /// that point are returned, possibly only partly filled.
        /// </summary>
        public List<DFCTaskCompletedHistoryGroup> GetTaskCompletedHistoryGroupList(int weeks)
        {
            List<DFCTaskCompletedHistoryGroup> taskHistoryGroupList = new List<DFCTaskCompletedHistoryGroup>();
            try
            {
                DateTime today = DateTime.Today;
                // weekOffset shifts where each seven-day group starts relative to today. Both the
                // group bounds below and the index formula depend on it, so they must stay
                // consistent with each other.
                int weekOffset = DFCStatsUtility.GetDayOfWeekOffset(today);
                for (int i = 0; i < weeks; i++)
                {
                    // Group i runs from today + weekOffset − 7i to today + weekOffset + 6 − 7i,
                    // which is seven days inclusive. With weekOffset = −3, group 0 covers today−3
                    // to today+3 and group 1 covers today−10 to today−4.
                    taskHistoryGroupList.Add(new DFCTaskCompletedHistoryGroup(today.AddDays(weekOffset - 7 * i), today.AddDays(weekOffset - 1 - 7 * (i - 1)), new List<DFCTaskCompletedHistoryModel>()));
                }

                List<DFCTaskCompletedHistoryModel> completedTaskHistoryList = GetCompletedLastTaskHistories();
                foreach (DFCTaskCompletedHistoryModel completedTask in completedTaskHistoryList)
                {
                    // Completion dates after today are not placed in any week.
                    if (completedTask.Date > today)
                    {
                        continue;
                    }
                    TimeSpan diff = today - completedTask.Date;
                    // Continuing the weekOffset = −3 example: a task done today gives (0+6−3)/7 =
                    // 0; done 3 days ago gives (3+3)/7 = 0; done 4 days ago gives (4+3)/7 = 1.
                    // This matches the group bounds above.
                    int groupIndex = (diff.Days + 6 + weekOffset) / 7; // hacky, but who cares
                    // Completions older than the oldest requested week fall outside the list and
                    // are dropped.
                    if (groupIndex < 0 || groupIndex >= weeks)
                    {
                        continue;
                    }
                    taskHistoryGroupList[groupIndex].Add(completedTask);
                }

                // sort
                foreach (DFCTaskCompletedHistoryGroup weekList in taskHistoryGroupList)
                {
                    // Orders each week's entries so the most recent date comes first.
                    weekList.Sort((DFCTaskCompletedHistoryModel x, DFCTaskCompletedHistoryModel y) => DateTime.Compare(y.Date, x.Date));
                }
                return taskHistoryGroupList;
            }
            catch (Exception e)
            {
                DFLog.W(string.Format("Exception occured in GetTaskCompletedHistoryGroupList\n{0}", e));
                return taskHistoryGroupList;
            }
        }

        /// <summary>
        /// For every item id, takes the history record with the latest parsed Date, whatever that
        /// record represents and whether or not it is deleted. It then keeps only those whose
        /// Iditem matches the Id of a task view model with Accomplished == 1, and returns the date
        /// with the task's description. If any Date fails to parse, the whole result becomes an
        /// empty list.
        /// </summary>
        public List<DFCTaskCompletedHistoryModel> GetCompletedLastTaskHistories()
        {
            try
            {
                // LINQ queries are deferred, so all three run only at ToList inside the try block,
                // and parse or lookup exceptions are caught there.
                var models = from completedTask in DFAItemViewModelManager.Instance.GetViewModelList("task")
                           where completedTask.Accomplished == 1
                           select completedTask;

                // Each group has at least one element, so FirstOrDefault here returns the newest
                // record rather than null. Records with a null Iditem form their own group.
                IEnumerable<DFAItemHistory> completedLastHistories = from history in ItemHistoryList
                                                                  group history by history.Iditem into @group
                                                                  select @group.OrderByDescending(hist => DateTime.Parse(hist.Date)).FirstOrDefault();

                // This is an inner join, so history groups with no matching accomplished task
                // produce nothing.
                var histories = from history in completedLastHistories
                               join completedTask in models on history.Iditem equals completedTask.Id
                               select new DFCTaskCompletedHistoryModel { Date = DateTime.Parse(history.Date), Text = completedTask.Description };

                return histories.ToList();
            }
            catch (Exception e)
            {
                DFLog.W(string.Format("Exception occured in GetCompletedLastTaskHistories\n{0}", e));
                return new List<DFCTaskCompletedHistoryModel>();
            }
        }
        #endregion

        /// <summary>
        /// One sync pass. It first stages every flagged record not yet staged, then posts the
        /// staged records one at a time, and finally pulls the server's list. A record whose post
        /// fails keeps its UpdateDBRemote flag and is staged again on the next pass.
        /// </summary>
        async void UpdateItemHistory()
        {
            if (ItemHistoryDBUpdating) return;
             
            ItemHistoryDBUpdating = true;

            // Contains keeps a record from being staged twice within this pass.
            for (int i = 0; i < ItemHistoryList.Count; i++)
            {
                DFAItemHistory itemHistory = ItemHistoryList[i];
                if (itemHistory.UpdateDBRemote && !ItemHistoryUpdateList.Contains(itemHistory))
                {
                    if (itemHistory.TemporaryIditem) continue; // 미처 서버에 레코드를 날리지 못했고, local id도 없는 상태에서 일단 DB의 local id로 가안 id를 부여해서 일단 히스토리를 생성한 것일 뿐이다. iditem들을 갱신시킨 후 서버에 업데이트를 시킨다.
                    ItemHistoryUpdateList.Add(itemHistory);
                }
            }

            bool success = true;

            int updateCount = 0;
            int totalCount = 0;
            // Posts are awaited one after another, so at most one request from this pass is in
            // flight at a time.
            for (int i = 0; i < ItemHistoryUpdateList.Count; i++)
            {
                DFAItemHistory itemHistory = ItemHistoryUpdateList[i];
                if (itemHistory.UpdateDBRemote)
                {
                    totalCount++;
                    if (await InsertOrUpdateItemHistory(itemHistory))
                    {
                        updateCount++;
                        // The flag is cleared only after the server returned a record, which is
                        // also when the record's Id has been updated.
                        itemHistory.UpdateDBRemote = false;
                    }
                    else
                    {
                        success = false;
                    }
                }
            }

            // The staging list is emptied whatever the outcome. Records that failed remain flagged
            // in ItemHistoryList, so the next pass picks them up again.
            ItemHistoryUpdateList.Clear();

            // SelectItemHistory fetches nothing while any non-temporary record is still flagged,
            // so after a failed post no server data is merged during this pass.
            await SelectItemHistory();

            // Reopens the guard so the next timer tick or UpdateDBNow call can start a new pass.
            ItemHistoryDBUpdating = false;
        }

        /// <summary>
        /// Posts the whole record as JSON. On success it copies the Id from the server's reply into
        /// the local record, which is the key SelectItemHistory matches on. It returns false for a
        /// temporary id, for no signed-in account, for an empty reply, or for any exception.
        /// </summary>
        async Task<bool> InsertOrUpdateItemHistory(DFAItemHistory itemHistory)
        {
            try
            {
                if (itemHistory.TemporaryIditem) return false; // 미처 서버에 레코드를 날리지 못했고, local id도 없는 상태에서 일단 DB의 local id로 가안 id를 부여해서 일단 히스토리를 생성한 것일 뿐이다. iditem들을 갱신시킨 후 서버에 업데이트를 시킨다.

                // Without a signed-in account nothing is sent, and the record stays flagged for a
                // later pass.
                if (DFMAuthManager.Instance.DFMAccount == null)
                    return false;

                // insert or update
                DFMAuthOAuth2Request request = new DFMAuthOAuth2Request("POST", new Uri(DFMAuthConstants.APIRoot + DFMAuthConstants.ItemHistoryInsertOrUpdate), null, DFMAuthManager.Instance.DFMAccount);
                request.SetRequestBody(JsonConvert.SerializeObject(itemHistory));

                var response = await request.GetResponseAsync();
                string json = await response.GetResponseTextAsync();

                // Only Id is taken from the reply; every other field of the local record is left
                // as it was.
                DFAItemHistory responseItemHistory = JsonConvert.DeserializeObject<DFAItemHistory>(json);
                if (responseItemHistory != null)
                {
                    itemHistory.Id = responseItemHistory.Id;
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
        /// Empties both lists. It contains no await, so it runs synchronously and returns an
        /// already completed task with true.
        /// </summary>
        public async Task<bool> ClearItemHistory()
        {
            // 입력된 모든 사용자 정보 삭제
            ItemHistoryList.Clear();
            ItemHistoryUpdateList.Clear();
            return true;
        }

        /// <summary>
        /// Returns false without contacting the server while any non-temporary record is still
        /// waiting to be uploaded, so pending local edits are not overwritten by CopyFrom.
        /// Otherwise it fetches all records and merges them by Id: matches are updated in place and
        /// unmatched records are appended. Local records the server did not return stay in the
        /// list.
        /// </summary>
        public async Task<bool> SelectItemHistory()
        {
            try
            {
                bool bAllDone = true;
                // Temporary-id records are excluded from this check, because they cannot be
                // uploaded until their item ids are replaced.
                for (int i = 0; i < ItemHistoryList.Count; i++)
                {
                    if (!ItemHistoryList[i].TemporaryIditem && ItemHistoryList[i].UpdateDBRemote)
                    {
                        bAllDone = false;
                    }
                }
                if (!bAllDone)
                {
                    return false;
                }

                // Without a signed-in account there is nothing to fetch, so it returns false.
                if (DFMAuthManager.Instance.DFMAccount == null)
                    return false;

                DFMAuthOAuth2Request request = new DFMAuthOAuth2Request("POST", new Uri(DFMAuthConstants.APIRoot + DFMAuthConstants.ItemHistorySelect), null, DFMAuthManager.Instance.DFMAccount);
                var response = await request.GetResponseAsync();
                string json = await response.GetResponseTextAsync();

                // A JSON body of null deserializes to null and the merge is skipped. A parse
                // failure is caught below.
                List<DFAItemHistory> selectedItemHistories = JsonConvert.DeserializeObject<List<DFAItemHistory>>(json);

                bool bFound = false;
                if (selectedItemHistories != null)
                {
                    for (int i = 0; i < selectedItemHistories.Count; i++)
                    {
                        DFAItemHistory selectedItemHistory = selectedItemHistories[i];
                        // Server records arrive already stored remotely, so clearing the flag
                        // keeps the next pass from posting them back.
                        selectedItemHistory.UpdateDBRemote = false;

                        bFound = false;
                        // Linear search of the local list for each server record, so the merge
                        // costs local count × server count comparisons.
                        for (int j = 0; j < ItemHistoryList.Count; j++)
                        {
                            DFAItemHistory localItemHistory = ItemHistoryList[j];
                            // Records are matched by Id. A match is updated in place with
                            // CopyFrom, so the same object stays in the list. bFound is true when
                            // such a match exists.
                            if (selectedItemHistory.Id == localItemHistory.Id)
                            {
                                bFound = true;

                                localItemHistory.CopyFrom(selectedItemHistory);
                                selectedItemHistory.UpdateDBRemote = false;
                                break;
                            }
                        }
                        if (!bFound)
                        {
                            ItemHistoryList.Add(selectedItemHistory);
                            selectedItemHistory.UpdateDBRemote = false;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                e.ToString();
            }

            // Returns true both after a completed merge and after an exception was caught, so true
            // does not by itself mean the list was refreshed.
            return true;
        }

        /// <summary>
        /// Counts the dreams returned by the model manager whose Accomplished is non-zero.
        /// </summary>
        public int NumDreamCompleted()
        {
            int numCompleted = 0;
            List<DFAItemModel> dreams = DFAItemModelManager.Instance.GetItemModelList("dream");
           
            foreach (DFAItemModel dream in dreams)
            {
                if (dream.Accomplished != 0)
                {
                    numCompleted++;
                }

            }
            return numCompleted;
        }

        /// <summary>
        /// Total comes from GetCount rather than from a list, and it is the denominator in
        /// PercentDreamCompleted.
        /// </summary>
        public int NumDreamTotal()
        {
            int numTotalDreams = DFAItemModelManager.Instance.GetCount("dream");
            return numTotalDreams;
        }

        /// <summary>
        /// Counts the dreams whose Accomplished is exactly 0.
        /// </summary>
        public int NumDreamToDo()
        {
            int numToDoDreams = 0;
            //if item exists + completed == 0
            List<DFAItemModel> dreams = DFAItemModelManager.Instance.GetItemModelList("dream");

            for (int i = 0; i < dreams.Count; i++)
            {
                if (dreams[i].Accomplished == 0)
                {
                    numToDoDreams++;
                }
            }
            return numToDoDreams;
        }

        /// <summary>
        /// Counts the not-yet-accomplished dreams whose Origin is "wizard".
        /// </summary>
        public int NumOneTapDreamToDo()
        {
            int numOneTapToDoDreams = 0;
            //if item exists + completed == 0
            List<DFAItemModel> dreams = DFAItemModelManager.Instance.GetItemModelList("dream");
            
            for (int i = 0; i < dreams.Count; i++)
            {
                if (dreams[i].Accomplished == 0 && dreams[i].Origin == "wizard")
                {
                    numOneTapToDoDreams++;
                }
            }
            return numOneTapToDoDreams;
        }

        /// <summary>
        /// Counts every dream whose Origin is "wizard", accomplished or not.
        /// </summary>
        public int NumOneTapDreamTotal()
        {
            int numTotalDreams = 0;
            List<DFAItemModel> dreams = DFAItemModelManager.Instance.GetItemModelList("dream");
            for (int i = 0; i < dreams.Count; i++)
            {
                if (dreams[i].Origin == "wizard") 
                {
                    numTotalDreams++;
                }
            }
            
            return numTotalDreams;
        }

        /// <summary>
        /// Returns a fraction, not a percentage. For example, 3 completed of 4 total gives 0.75. A
        /// total of 0 returns 0 instead of dividing, which would give NaN.
        /// </summary>
        public double PercentDreamCompleted()
        {
            double percentCompleted = 0;
            int dreamCount = NumDreamTotal();
            if (dreamCount != 0)
            {
                percentCompleted = (double)NumDreamCompleted() / dreamCount;
            }
            else
            {
                percentCompleted = 0;
            }
            return percentCompleted;
        }

        /// <summary>
        /// Passing null for iddream hands null through to the model manager, which decides what a
        /// null filter means.
        /// </summary>
        public int NumMilestoneCompleted(string iddream = null)
        {
            int numCompleted = 0;
            List<DFAItemModel> milestones = DFAItemModelManager.Instance.GetItemModelList("milestone", iddream);

            foreach (DFAItemModel milestone in milestones)
            {
                if (milestone.Accomplished != 0)
                {
                    numCompleted++;
                }

            }
            return numCompleted;
        }

        /// <summary>
        /// Count of habits for the given dream filter, used as the denominator in
        /// PercentHabitFormed.
        /// </summary>
        public int NumHabit(string iddream = null)
        {
            return DFAItemModelManager.Instance.GetCount("habit", iddream);
        }

        /// <summary>
        /// Counts the habits whose Accomplished is exactly 0.
        /// </summary>
        public int NumHabitToDo()
        {
            int numToDoHabits = 0;
            //if item exists + completed == 0
            List<DFAItemModel> habits = DFAItemModelManager.Instance.GetItemModelList("habit");

            for (int i = 0; i < habits.Count; i++)
            {
                if (habits[i].Accomplished == 0)
                {
                    numToDoHabits++;
                }
            }
            return numToDoHabits;
        }

        /// <summary>
        /// Count of tasks for the given dream filter, used as the denominator in both task ratios.
        /// </summary>
        public int NumTask(string iddream = null)
        {
            return DFAItemModelManager.Instance.GetCount("task", iddream);
        }

        /// <summary>
        /// Counts the tasks whose Accomplished is exactly 0.
        /// </summary>
        public int NumTaskToDo()
        {
            int numToDoTasks = 0;
            //if item exists + completed == 0
            List<DFAItemModel> tasks = DFAItemModelManager.Instance.GetItemModelList("task");

            for (int i = 0; i < tasks.Count; i++)
            {
                if (tasks[i].Accomplished == 0)
                {
                    numToDoTasks++;
                }
            }
            return numToDoTasks;
        }

        /// <summary>
        /// Counts the tasks with a non-zero Accomplished, under the same dream filter as NumTask.
        /// </summary>
        public int NumTaskCompleted(string iddream = null)
        {
            int numCompleted = 0;
            List<DFAItemModel> tasks = DFAItemModelManager.Instance.GetItemModelList("task", iddream);

            foreach (DFAItemModel task in tasks)
            {
                if (task.Accomplished != 0)
                {
                    numCompleted++;
                }

            }
            return numCompleted;
        }

        /// <summary>
        /// Fraction of tasks completed. For example, 2 of 8 gives 0.25, and 0 tasks gives 0.
        /// </summary>
        public double PercentTaskCompleted(string iddream = null)
        {
            double percentCompleted = 0;
            int taskCount = NumTask(iddream);
            if (taskCount != 0)
            {
                percentCompleted = (double)NumTaskCompleted(iddream) / taskCount;
            }
            else
            {
                percentCompleted = 0;
            }
            return percentCompleted;
        }

        /// <summary>
        /// Fraction of tasks whose due date has passed, out of all tasks for the filter. For
        /// example, 1 of 4 gives 0.25.
        /// </summary>
        public double PercentTaskPastDue(string iddream = null)
        {
            double percentPastDue = 0;
            int taskCount = NumTask(iddream);

            if (taskCount != 0)
            {
                percentPastDue = (double)NumTaskPastDue(iddream) / taskCount;
            }
            else
            {
                percentPastDue = 0;
            }
            return percentPastDue;
        }

        /// <summary>
        /// Counts tasks whose Due parses to a moment before now, completed tasks included. A null
        /// Due or an unparseable Due is skipped without logging.
        /// </summary>
        public int NumTaskPastDue(string iddream = null)
        {
            int numPastDue = 0;
            //if date passed
            List<DFAItemModel> tasks = DFAItemModelManager.Instance.GetItemModelList("task", iddream);

            foreach (DFAItemModel task in tasks)
            {
                if (task.Due != null)
                {
                    try
                    {
                        DateTime taskDate = DateTime.Parse(task.Due);
                        if (DateTime.Now > taskDate)
                        {
                            numPastDue++;
                        }

                    }
                    catch { }
                }
            }
            return numPastDue;
        }

        /// <summary>
        /// A habit counts as formed when its Accomplished is non-zero.
        /// </summary>
        public int NumHabitFormed(string iddream = null)
        {
            int numCompleted = 0;
            List<DFAItemModel> habits = DFAItemModelManager.Instance.GetItemModelList("habit", iddream);

            foreach (DFAItemModel habit in habits)
            {
                if (habit.Accomplished != 0)
                {
                    numCompleted++;
                }

            }
            return numCompleted;
        }

        /// <summary>
        /// Fraction of habits formed. For example, 1 of 5 gives 0.2, and 0 habits gives 0.
        /// </summary>
        public double PercentHabitFormed(string iddream = null)
        {
            double percentCompleted = 0;
            int habitCount = NumHabit(iddream);
            if (habitCount != 0)
            {
                percentCompleted = (double)NumHabitFormed(iddream) / habitCount;
            }
            else
            {
                percentCompleted = 0;
            }
            return percentCompleted;
        }

        /// <summary>
        /// Counts history records, not distinct tasks, that have Accomplished == 1 and a date
        /// within from..to inclusive, so a task marked on two days in the range counts twice.
        /// Parsed dates are at midnight, so a `to` at midnight includes that day.
        /// </summary>
        public int NumTaskCompleted(DateTime from, DateTime to)
        {
            int numCompleted = 0;
            List<DFAItemModel> tasks = DFAItemModelManager.Instance.GetItemModelList("task");

            foreach (DFAItemModel task in tasks)
            {
                List<DFAItemHistory> itemHistories = GetItemHistoryListByIditem(task.ValidID);

                for (int j = 0; j < itemHistories.Count; j++)
                {
                    try
                    {
                        if (DateTime.Parse(itemHistories[j].Date) >= from && DateTime.Parse(itemHistories[j].Date) <= to && itemHistories[j].Accomplished == 1) 
                        {
                            numCompleted++;
                        }
                    }
                    catch { }
                }
            }
            return numCompleted;
        }

        /// <summary>
        /// Counts records with Created == 1 whose date falls within from..to inclusive. These are
        /// the records appended by ProcessItemAdded.
        /// </summary>
        public int NumTaskAdded(DateTime from, DateTime to)
        {
            int numAdded = 0;
            List<DFAItemModel> tasks = DFAItemModelManager.Instance.GetItemModelList("task");

            foreach (DFAItemModel task in tasks)
            {
                List<DFAItemHistory> itemHistories = GetItemHistoryListByIditem(task.ValidID);

                for (int j = 0; j < itemHistories.Count; j++)
                {
                    try
                    {
                        if (DateTime.Parse(itemHistories[j].Date) >= from && DateTime.Parse(itemHistories[j].Date) <= to && itemHistories[j].Created == 1)
                        {
                            numAdded++;
                        }
                    }
                    catch { }
                }
            }
            return numAdded;
        }

        /// <summary>
        /// Walks back one day at a time from now. A scheduled day that is checked extends the
        /// streak, and the first scheduled day that is unchecked returns the count; days with
        /// nothing scheduled are passed over. For example, with a daily habit checked today and
        /// yesterday but not the day before, the result is 2. An unknown habit id returns 0.
        /// </summary>
        public int NumHabitCurrentStreak(string idhabit)
        {
            int currentStreak = 0;
            DFAItemModel habit = DFAItemModelManager.Instance.FindItemModelByID(idhabit);
            if (habit == null)
            {
                return 0;
            }
            List<DFAItemHistory> itemHistories = GetItemHistoryListByIditem(habit.ValidID);
            // Sort relies on DFAItemHistory's own comparison, and the record that lands at index 0
            // sets how far back the walk goes.
            itemHistories.Sort();
            DateTime day = DateTime.Now;

            while (true)
            {
                if (DFAHabitService.IsHabitScheduled(habit, day))
                {
                    if (IsItemChecked(habit.ValidID, day))
                    {
                        currentStreak++;
                    }
                    else
                    {
                        return currentStreak;
                    }

                }
                day = day.AddDays(-1);
                // The walk ends once the day steps before index 0's date. With that date at D
                // midnight and the walk starting at time T, day D+T is still examined and D−1+T is
                // where it stops. With no records at all it stops after the first day, and an
                // unparseable date also stops it.
                if (itemHistories.Count > 0)
                {
                    try
                    {
                        if (DateTime.Parse(itemHistories[0].Date) > day)
                        {
                            break;
                        }
                    }
                    catch
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            return currentStreak;
        }

        /// <summary>
        /// Uses the same backward walk and stop rule as NumHabitCurrentStreak. The difference is
        /// that an unchecked scheduled day resets the running count instead of returning, and the
        /// longest run seen is kept. For example, the sequence checked, checked, missed, checked,
        /// checked, checked gives 3.
        /// </summary>
        public int NumHabitBestStreak(string idhabit)
        {
            int bestStreak = 0;
            int currStreak = 0;
            DFAItemModel habit = DFAItemModelManager.Instance.FindItemModelByID(idhabit);
            if (habit == null)
            {
                return 0;
            }
            List<DFAItemHistory> itemHistories = GetItemHistoryListByIditem(habit.ValidID);
            itemHistories.Sort();
            DateTime day = DateTime.Now;

            while (true)
            {
                if (DFAHabitService.IsHabitScheduled(habit, day))
                {
                    if (IsItemChecked(habit.ValidID, day))
                    {
                        currStreak++;
                        if (currStreak > bestStreak)
                        {
                            bestStreak = currStreak;
                        }
                    }
                    else
                    {
                        currStreak = 0;
                    }
                }
                day = day.AddDays(-1);
                if (itemHistories.Count > 0)
                {
                    try
                    {
                        if (DateTime.Parse(itemHistories[0].Date) > day)
                        {
                            break;
                        }
                    }
                    catch
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            return bestStreak;
        }

        /// <summary>
        /// Counts every non-deleted record for the habit with Checked == 1, regardless of date or
        /// schedule. An unknown habit id gives 0.
        /// </summary>
        public int NumHabitTotalCompletion(string idhabit)
        {
            int totalCompletion = 0;
            DFAItemModel habit = DFAItemModelManager.Instance.FindItemModelByID(idhabit);
            if (habit == null)
            {
                return 0;
            }
            List<DFAItemHistory> itemHistories = GetItemHistoryListByIditem(habit.ValidID);
            for (int i = 0; i < itemHistories.Count; i++)
            {
                if (itemHistories[i].Checked == 1)
                {
                    totalCompletion++;
                }
            }
            return totalCompletion;
        }

        /// <summary>
        /// Sums the Checked == 1 records across every habit the model manager returns.
        /// </summary>
        public int NumHabitAllTimeCompletion()
        {
            int allTimeCompletion = 0;
            List<DFAItemModel> habits = DFAItemModelManager.Instance.GetItemModelList("habit");
            
            foreach (DFAItemModel habit in habits)
            {
    
                List<DFAItemHistory> itemHistories = GetItemHistoryListByIditem(habit.ValidID);
                for (int i = 0; i < itemHistories.Count; i++)
                {
                    if (itemHistories[i].Checked == 1)
                    {
                        allTimeCompletion++;
                    }
                }
            }
            return allTimeCompletion;
        }

        /// <summary>
        /// Counts consecutive perfect days going back from `day`, where a perfect day has every
        /// scheduled habit checked. A future `day` returns -1, and no habits returns 0. Days with
        /// nothing scheduled neither add to nor end the streak. The walk stops at the first
        /// imperfect day, or at the earliest registration date among the non-deleted habits.
        /// </summary>
        public int NumPerfectDayStreak(DateTime day)
        {
            if (day > DateTime.Now)
            {
                return -1;
            }

            int perfectDayStreak = 0;
            // get habit count
            // get checked habit count
            // check if perfect day
            // continue streak if true, if false break
            // when finished return perfectDayStreak
            List<DFAItemModel> habits = DFAItemModelManager.Instance.GetItemModelList("habit");

            if (habits.Count == 0)
            {
                return perfectDayStreak;
            }

            DateTime firstDate;
            try
            {
                // Min throws when no habit is left after the Deleted filter, or when a date fails
                // to parse. In that case firstDate becomes `day`, so only that single day is
                // examined.
                firstDate = habits.Where(item => item.Deleted == 0).Min(d => DateTime.Parse(d.Dateregistered));
            }
            catch (Exception e)
            {
                Console.Write(string.Format("Exception occured in NumPerfectDayStreak:\n{0}", e));
                firstDate = day;
            }


            while (day >= firstDate)
            {
                int numActiveHabits = 0;
                int numCompletedHabits = 0;
                
                for (int i = 0; i < habits.Count; i++)
                {
                    if (DFAHabitService.IsHabitScheduled(habits[i], day))
                    {
                        numActiveHabits += 1;
                        if (IsItemChecked(habits[i].ValidID, day))
                        {
                            numCompletedHabits += 1;
                        }
                    }
                }

                if (numActiveHabits != 0)
                {
                    if (numActiveHabits == numCompletedHabits)
                    {
                        //perfect day
                        perfectDayStreak += 1;
                    }
                    else if (day.Date != DateTime.Today)
                    {
                        //not perfectDay
                        break;
                    }
                }

                day = day.AddDays(-1);
            }

            return perfectDayStreak;
        }

        /// <summary>
        /// True only when the first non-deleted record for that item and day has Checked == 1. No
        /// record makes FirstOrDefault return false. With duplicates, the first record in the list
        /// decides here, whereas the dictionary builders keep the last one.
        /// </summary>
        public bool IsItemChecked(string iditem, DateTime day)
        {
            string dateString;
            try
            {
                dateString = day.ToString("yyyy-MM-dd");
                IEnumerable<bool> checkResult = from history in ItemHistoryList
                                                where history.Iditem == iditem && history.Date == dateString && history.Deleted == 0
                                                select (history.Checked == 1);
                return checkResult.FirstOrDefault();
            }
            catch (Exception e)
            {
                DFLog.W(string.Format("Exception occured in IsItemChecked()\n{0}", e));
                return false;
            }
        }

        /// <summary>
        /// Counts the habits returned by the model manager that DFAHabitService reports as
        /// scheduled on `day`.
        /// </summary>
        public int NumHabitScheduled(DateTime day)
        {
            int numHabitsScheduled = 0;
            //iterate through all habits
            List<DFAItemModel> habits = DFAItemModelManager.Instance.GetItemModelList("habit");
            for (int i = 0; i < habits.Count; i++)
            {
                if (DFAHabitService.IsHabitScheduled(habits[i], day))
                {
                    numHabitsScheduled++;
                }
            }
            //use IsHabitScheduled() to increment numHabitsScheduled if habit is scheduled on day
            return numHabitsScheduled;
        }

        /// <summary>
        /// Counts the habits that are both scheduled on `day` and checked on it. Checks on
        /// unscheduled days are not counted.
        /// </summary>
        public int NumScheduledHabitChecked(DateTime day)
        {
            int numChecked = 0;
            //use IsHabitScheduled() to refine
            List<DFAItemModel> habits = DFAItemModelManager.Instance.GetItemModelList("habit");
            for (int i = 0; i < habits.Count; i++)
            {
                if (DFAHabitService.IsHabitScheduled(habits[i], day) && IsItemChecked(habits[i].ValidID, day))
                {
                    numChecked += 1;
                }
            }
            return numChecked;
        }

        /// <summary>
        /// Counts tasks whose Due falls on the same calendar date as `day`, comparing date parts
        /// only. A blank Due is skipped; a parse failure is logged and skipped.
        /// </summary>
        public int NumTaskScheduled(DateTime day)
        {
            int numTasksScheduled = 0;
            //iterate through all tasks
            List<DFAItemModel> tasks = DFAItemModelManager.Instance.GetItemModelList("task");
            for (int i = 0; i < tasks.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(tasks[i].Due))
                {
                    try
                    {
                        if (DateTime.Parse(tasks[i].Due).Date == day.Date)
                        {
                            numTasksScheduled++;
                        }
                    }
                    catch (Exception e)
                    {
                        DFLog.W(string.Format("Exception occured in NumTaskScheduled()\n{0}", e));
                    }
                }
            }
            return numTasksScheduled;
        }

        /// <summary>
        /// Same date match as NumTaskScheduled, limited to tasks whose current Accomplished is 1.
        /// The value is read from the task model, not from the history records.
        /// </summary>
        public int NumScheduledTaskChecked(DateTime day)
        {
            int numChecked = 0;
            List<DFAItemModel> tasks = DFAItemModelManager.Instance.GetItemModelList("task");
            for (int i = 0; i < tasks.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(tasks[i].Due) && tasks[i].Accomplished == 1)
                {
                    try
                    {
                        if (DateTime.Parse(tasks[i].Due).Date == day.Date)
                        {
                            numChecked++;
                        }
                    }
                    catch (Exception e)
                    {
                        DFLog.W(string.Format("Exception occured in NumScheduledTaskChecked()\n{0}", e));
                    }
                }
            }
            return numChecked;
        }

        /// <summary>
        /// Returns a code for one day: -1 if the day is in the future or nothing is scheduled, -2
        /// if nothing is checked, 0 if every scheduled habit is checked, and 1 otherwise. For
        /// example, 3 scheduled with 2 checked gives 1.
        /// </summary>
        public int IsPerfectDayHabit(DateTime day)
        {
            if (day > DateTime.Now)
            {
                return -1;
            }

            int numhabits = NumHabitScheduled(day);
            int numchecked = NumScheduledHabitChecked(day);
            if (numhabits == 0)
            {
                //zero scheduled
                return -1;
            }
            else if (numchecked == 0)
            {
                //zero checked
                return -2;
            }
            else if (numhabits == numchecked)
            {
                //perfect day
                return 0;
            }
            else
            {
                //not perfect day
                return 1;
            }
        }

        /// <summary>
        /// Maps each day in startDate..endDate to the same codes IsPerfectDayHabit uses, but
        /// computed from the groups built by GetTodayHistoriesDictionary, which count only
        /// non-deleted habits. This method has no future-day check. An inverted range returns an
        /// empty map.
        /// </summary>
        public Dictionary<DateTime, int> GetPerfectDayDictionary(DateTime startDate, DateTime endDate)
        {
            Dictionary<DateTime, int> perfectDayDictionary = new Dictionary<DateTime, int>();
            // Stripping the time of day means whole days are compared, and the keys are midnight
            // values that match those produced by the range loop.
            startDate = startDate.Date;
            endDate = endDate.Date;

            if (startDate > endDate)
                return perfectDayDictionary;

            foreach (var historiesPair in GetTodayHistoriesDictionary(startDate, endDate))
            {
                DFCHabitsCompletedHistoryGroup histories = historiesPair.Value;
                int scheduleCount = histories.Count;
                int checkedCount = histories.CheckedCount;

                int perfectday;
                if (scheduleCount == 0)
                    perfectday = -1; // zero scheduled
                else if (checkedCount == 0)
                    perfectday = -2; // zero checked
                else if (scheduleCount == checkedCount)
                    perfectday = 0; // perfect day
                else
                    perfectday = 1; // not perfect day

                perfectDayDictionary.Add(historiesPair.Key, perfectday);
            }
            return perfectDayDictionary;
        }

        /// <summary>
        /// Builds one group per day from endDate back to startDate, inclusive at both ends and
        /// keyed by the day at midnight. For example, a Monday-to-Wednesday range gives three
        /// entries. Each group holds the non-deleted habits scheduled on that day with their
        /// Checked value, or 0 when there is no record. If an exception occurs, the days built so
        /// far are returned.
        /// </summary>
        public Dictionary<DateTime, DFCHabitsCompletedHistoryGroup> GetTodayHistoriesDictionary(DateTime startDate, DateTime endDate)
        {
            Dictionary<DateTime, DFCHabitsCompletedHistoryGroup> history = new Dictionary<DateTime, DFCHabitsCompletedHistoryGroup>();
            startDate = startDate.Date;
            endDate = endDate.Date;

            if (startDate > endDate)
                return history;

            try
            {
                List<DFAItemModel> habits = DFAItemModelManager.Instance.GetItemModelList("habit")
                    .Where(habit => habit.Deleted == 0).ToList();
                // The map is built once before the loop, so each habit-day lookup avoids a scan of
                // ItemHistoryList.
                Dictionary<string, Dictionary<string, DFAItemHistory>> historyDic = GetItemHistoryDictionaryGroupedByDateAndIditem();

                for (DateTime day = endDate; day >= startDate; day = day.AddDays(-1))
                {
                    string stringDate = day.ToString("yyyy-MM-dd");

                    DFCHabitsCompletedHistoryGroup histories = new DFCHabitsCompletedHistoryGroup(day, new List<DFCHabitsCompletedHistoryModel>());
                    foreach (DFAItemModel habit in habits)
                        if (DFAHabitService.IsHabitScheduled(habit, day))
                        {
                            DFCHabitsCompletedHistoryModel item = new DFCHabitsCompletedHistoryModel
                            {
                                Text = habit.Description,
                                Checked = historyDic.ContainsKey(stringDate) ?
                                    (historyDic[stringDate].ContainsKey(habit.ValidID) ?
                                    historyDic[stringDate][habit.ValidID].Checked : 0) : 0
                            };
                            histories.Add(item);
                        }
                    // Checked habits sort ahead of unchecked ones, as in
                    // GetTodayHistoriesForStats.
                    histories.Sort((DFCHabitsCompletedHistoryModel h1, DFCHabitsCompletedHistoryModel h2) => h2.Checked - h1.Checked);
                    // Each day is visited once, so Add never sees a duplicate key.
                    history.Add(day, histories);

                }
                return history;
            }
            catch (Exception e)
            {
                DFLog.W(string.Format("Exception occured in GetTodayHistoriesDictionary()\n{0}", e));
                return history;
            }
        }
    }
}
