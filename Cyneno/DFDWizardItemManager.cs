/*
 * Caches wizard item view models fetched from DFMDataWizardItemManagerV2 and turns a chosen wizard
 * dream into items owned by the signed-in user. SelectWizardItems fills the cache, and
 * GetDreamList fills it on demand when it is empty. AddWizardItem builds a new dream item plus a
 * copy of every cached wizard item whose Iditem matches the chosen id. These copies are linked to
 * the dream through a shared temporary id, added through DFAItemModelManager, and then flushed to
 * the database. AddWizardItem finds children only in the cache, so the cache must be filled before
 * it runs; the related-list methods query by id instead.
 */
using Cyneno.Modules.Auth;
using Cyneno.Modules.Data;
using Cyneno.Modules.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Cyneno
{
    public class DFDWizardItemManager
    {
        private static DFDWizardItemManager _instance;

        public static DFDWizardItemManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DFDWizardItemManager();
                }

                return _instance;
            }
        }

        DFDWizardItemManager()
        {
            WizardItemList = new List<DFMDataWizardItemViewModel>();
        }


        /// <summary>
        /// Starts empty and is replaced as a whole by SelectWizardItems.
        /// </summary>
        private List<DFMDataWizardItemViewModel> WizardItemList { get; set; }

        public async Task<bool> SelectWizardItems()
        {
            WizardItemList = await DFMDataWizardItemManagerV2.Instance.GetViewModelsAsync();

            DFMUtilityLog.LogLine("Wizard items count : " + WizardItemList.Count.ToString());

            return true;
        }

        /// <summary>
        /// Returns without adding anything once either the current or the total one-tap dream count
        /// reaches its maximum.
        /// </summary>
        public void AddWizardItem(DFMDataWizardItemViewModel wizardItemViewModel)
        {
            if (DFAItemHistoryManager.Instance.NumOneTapDreamToDo() >= DFConstants.MaximumCurrentWizardCount)
            {
                return;
            }

            if (DFAItemHistoryManager.Instance.NumOneTapDreamTotal() >= DFConstants.MaximumTotalWizardCount)
            {
                return;
            }

            List<DFAItemModel> itemModelList = new List<DFAItemModel>();

            DFAItemModel targetItemModel = new DFAItemModel();
            // This temporary id becomes both the dream's TempID and each child's Iditem, which
            // links the children to the dream while its Id is still null.
            string targetOneTapID = DFUtility.GetTempID();
            targetItemModel.Idowner = DFMAuthManager.Instance.DFMUser.Id;
            targetItemModel.Id = null;
            targetItemModel.TempID = targetOneTapID;
            targetItemModel.TemporaryID = true;
            
            targetItemModel.CopyFromWizard(wizardItemViewModel);
            targetItemModel.Priority = 0;

            string absoluteCategory = targetItemModel.AbsoluteCategory;

            try
            {
                // The wizard's due offset is moved to today: a Due 10 days after Dateregistered
                // becomes 10 days from today, at 23:59:59. If either value is blank or fails to
                // parse, Due keeps the value copied from the wizard.
                if (!String.IsNullOrWhiteSpace(wizardItemViewModel.Due) && !String.IsNullOrWhiteSpace(wizardItemViewModel.Dateregistered))
                {

                    TimeSpan targetTimeSpan = DateTime.Parse(wizardItemViewModel.Due)
                    .Subtract(DateTime.Parse(wizardItemViewModel.Dateregistered));
                    targetItemModel.Due = DateTime.Today.Add(targetTimeSpan).ToString("yyyy-MM-dd 23:59:59");
                }
            }
            catch (Exception) { }

            for (int i = 0; i < WizardItemList.Count; i++)
            {
                if (WizardItemList[i].Iditem == wizardItemViewModel.Id)
                {
                    DFAItemModel itemModel = new DFAItemModel();
                    itemModel.Iditem = targetOneTapID;
                    itemModel.TempID = DFUtility.GetTempID();
                    itemModel.TemporaryID = true;
                    itemModel.Idowner = DFMAuthManager.Instance.DFMUser.Id;
                    itemModel.Id = null;

                    itemModel.CopyFromWizard(WizardItemList[i]);

                    // Milestones are inserted at the front of the list and everything else is
                    // appended. This controls the add order in the backward loop below.
                    if (itemModel.Type == DFConstants.ITEMTYPE_MILESTONE)
                    {
                        itemModelList.Insert(0, itemModel);

                    }
                    else
                    {
                        // Non-milestone children take the dream's AbsoluteCategory, written into
                        // Category, so they are filed with the new dream.
                        if ((itemModel.AbsoluteCategory != absoluteCategory) && (itemModel.Type != DFConstants.ITEMTYPE_MILESTONE))
                        {
                            DFLog.W($"Category is different!! categoryt: {absoluteCategory} | AbsoluteCategory: {itemModel.AbsoluteCategory}");
                            itemModel.Category = absoluteCategory;
                        }

                        // Habits copied from the wizard are forced active.
                        if ((itemModel.Type == DFConstants.ITEMTYPE_HABIT) && (itemModel.Active != 1))
                        {
                            DFLog.W($"Habit is not Active!! id: {WizardItemList[i].Id} | {itemModel.Description}");
                            itemModel.Active = 1;
                        }

                        itemModelList.Add(itemModel);
                    }

                    itemModel.Priority = 0;
                }
            }

            // The dream goes last, so the backward loop below adds it first, before its children.
            itemModelList.Add(targetItemModel);

            // Before each add, existing non-milestone items of the same type are renumbered with
            // priorities 1 to n, which leaves priority 0 for the incoming item. For example, two
            // existing tasks get priorities 1 and 2 and the new task keeps 0.
            for (int i = itemModelList.Count - 1; i >= 0; i--)
            {
                var itemModelsInSamePage = DFAItemModelManager.Instance.GetItemModelList(itemModelList[i].Type);

                if (itemModelsInSamePage != null && itemModelsInSamePage.Count > 0 &&
                    itemModelList[i].Type != DFConstants.ITEMTYPE_MILESTONE)
                {
                    for (int index = 0; index < itemModelsInSamePage.Count; index++)
                    {
                        itemModelsInSamePage[index].Priority = index + 1;
                    }
                }

                DFAItemModelManager.Instance.AddItem(itemModelList[i]);

                DFLog.W($"AddWizardItems itemModel Type: {itemModelList[i].Type} | " +
                    $"Category: {itemModelList[i].AbsoluteCategory}" +
                        $"Priority: {itemModelList[i].Priority} | Description: {itemModelList[i].Description}");
            }

            // Everything added above is written to the database in one flush after the loop.
            DFAItemModelManager.Instance.UpdateDBNow();
        }

        /// <summary>
        /// Fetches only when the cache is empty. It returns undeleted dreams sorted, then reversed
        /// into descending order, and renumbers their Priority from 0. These Priority changes are
        /// made on the cached view models themselves.
        /// </summary>
        public async Task<List<DFMDataWizardItemViewModel>> GetDreamList()
        {
            if (WizardItemList?.Count == 0)
            {
                await SelectWizardItems();
            }

            List<DFMDataWizardItemViewModel> resultList = new List<DFMDataWizardItemViewModel>();

            DFMUtilityLog.LogLine("(GetDream)Wizard items count : " + WizardItemList.Count.ToString());


            foreach (DFMDataWizardItemViewModel wizardItemViewModel in WizardItemList)
            {
                // Filers unnecesary viewModel
                if (wizardItemViewModel.Deleted == 0 && wizardItemViewModel.Type == DFConstants.ITEMTYPE_DREAM)
                {
                    resultList.Add(wizardItemViewModel);
                }
            }

            resultList.Sort(DFASortService.SortWizardViewModelByPriority);
            resultList.Reverse(); // sorting api works ascending..
            
            for (int i = 0; i < resultList.Count; i++)
            {
                if (resultList[i].Priority != i)
                    resultList[i].Priority = i;
            }

            return resultList;
        }

        /// <summary>
        /// Returns an empty list for any type other than milestone, task or habit. Fetched rows are
        /// filtered again by parent id, type and Deleted, sorted with the view model's default
        /// comparison, and then renumbered from 0.
        /// </summary>
        public async Task<List<DFMDataWizardItemViewModel>> GetRelatedWizardItemViewModelList(DFMDataWizardItemViewModel viewModel, string type)
        {
            DFLog.W($"GetRelatedWizardItemViewModelList is called. type: {type}");

            List<DFMDataWizardItemViewModel> resultList = new List<DFMDataWizardItemViewModel>();

            if (type != DFConstants.ITEMTYPE_MILESTONE && type != DFConstants.ITEMTYPE_TASK && type != DFConstants.ITEMTYPE_HABIT)
            {
                return resultList;
            }

            List<DFMDataWizardItemViewModel> wizardItemViewModelList = await DFMDataWizardItemManagerV2.Instance.GetRelatedViewModelsAsync(viewModel.Id);
            DFLog.W($"GetViewModelsAsync end list.count = {wizardItemViewModelList.Count}");
            
            foreach (DFMDataWizardItemViewModel wizardItemViewModel in wizardItemViewModelList)
            {
                // Filers unnecesary viewModel
                if (wizardItemViewModel.Deleted == 0 &&
                    wizardItemViewModel.Iditem == viewModel.Id &&
                    wizardItemViewModel.Type == type)
                {
                    resultList.Add(wizardItemViewModel);
                }
            }

            resultList.Sort();

            for (int i = 0; i < resultList.Count; i++)
            {
                if (resultList[i].Priority != i)
                    resultList[i].Priority = i;
            }

            return resultList;
        }


        /// <summary>
        /// No type filter is applied here. Any exception is logged, and an empty list is returned.
        /// </summary>
        public async Task<List<DFMDataWizardItemViewModel>> GetAllRelatedWizardItemViewModelList(string idItem)
        {
            try
            {
                List<DFMDataWizardItemViewModel> wizardItemViewModelList = await DFMDataWizardItemManagerV2.Instance.GetRelatedViewModelsAsync(idItem);

                return wizardItemViewModelList.Where(item =>
                {
                    return (item.Deleted == 0 && item.Iditem == idItem);
                }).ToList();
            }
            catch(Exception e)
            {
                DFLog.W($"Exception occured in GetAllRelatedWizardItemViewModelList\n{e}");

                return new List<DFMDataWizardItemViewModel>();
            }
        }
    }
}
