/*
 * Loads wizard item records and their tags, joins them into view models with a category, and keeps
 * the result in the base manager's static ViewModels list. The local and remote stores are read at
 * the same time, and local data is used first when it has any. Data that comes from the remote
 * store is also written to the local store. InitViewModels does the first load, and
 * GetViewModelsAsync returns the current list while starting another sync in the background, so
 * the list can be replaced later.
 */
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Cyneno.Modules.Data
{
    public class DFMDataWizardItemManagerV2 : DFMDataBaseManager<DFMDataWizardItemViewModel>
    {

        #region singleton
        /// <summary>
        /// Created on the first read of Instance. After that, the same object is returned on every
        /// read.
        /// </summary>
        static DFMDataWizardItemManagerV2 _instance;
        public static DFMDataWizardItemManagerV2 Instance {
            get
            {
                if (_instance == null)
                {
                    _instance = new DFMDataWizardItemManagerV2();
                }
                return _instance;
            }
        }
        #endregion

        #region constructor
        private DFMDataWizardItemManagerV2()
        {
            // ViewModels is a static on the closed generic base type, so it is shared by
            // everything that uses DFMDataBaseManager<DFMDataWizardItemViewModel>. Starting it
            // empty means readers see an empty list instead of null before any load.
            DFMDataBaseManager<DFMDataWizardItemViewModel>.ViewModels = new List<DFMDataWizardItemViewModel>();
        }
        #endregion

        /// <summary>
        /// Stops a second InitViewModels while one is in progress. That caller gets false at once
        /// instead of waiting for the first load.
        /// </summary>
        static bool IsInitializing = false;
        public async override Task<bool> InitViewModels()
        {
            if (DFMDataBaseManager<DFMDataWizardItemViewModel>.IsInitialized)
                return false;

            if (IsInitializing)
                return false;
            IsInitializing = true;

            // If neither store yields data, IsInitialized stays false, so a later call tries
            // again.
            if (await TrySyncViewModelsFromLocalAndRemote())
            {
                DFMDataBaseManager<DFMDataWizardItemViewModel>.IsInitialized = true;
                IsInitializing = false;
                return true;
            }
            IsInitializing = false;
            return false;
        }

        async Task<bool> TrySyncViewModelsFromLocalAndRemote()
        {
            // Both loads start before either is awaited, so they run at the same time. The remote
            // task is not cancelled when local succeeds. If it returns data, it still replaces
            // ViewModels and saves to local.
            var localTask = TryGenerateViewModelsFromLocal();
            var remoteTask = TryGenerateViewModelsFromRemote();


            if (await localTask)
                return true;

            if (await remoteTask)
                return true;

            return false;
        }

        async Task<bool> TryGenerateViewModelsFromLocal()
        {
            var modelTask = DFMDataWizardItemDataStoreLocal.Instance.GetItemsAsync();
            var tagsTask = DFMDataWizardItemTagDataStoreLocal.Instance.GetItemsAsync();

            var models = await modelTask;
            var tags = await tagsTask;

			// Items without any tags count as a failure, just as empty items do.
			if (models == null || tags == null || models.Count==0 || tags.Count == 0)
				return false;

            DFMDataBaseManager<DFMDataWizardItemViewModel>.ViewModels = await GenerateViewModelsFromModelsAndTags(models, tags);

            return true;
		}

        async Task<bool> TryGenerateViewModelsFromRemote()
        {
			var modelTask = DFMDataWizardItemDataStoreRemote.Instance.GetItemsAsync();
			var tagsTask = DFMDataWizardItemTagDataStoreRemote.Instance.GetItemsAsync();

			var models = await modelTask;
			var tags = await tagsTask;

            if (models == null || tags == null || models.Count == 0 || tags.Count == 0)
				return false;

            DFMDataBaseManager<DFMDataWizardItemViewModel>.ViewModels = await GenerateViewModelsFromModelsAndTags(models, tags);
			//save models and tags to local
            SaveModelsAndTags(models, tags);

			return true;

		}

        /// <summary>
        /// Each record is saved in its own Task.Run, and none of these tasks are awaited. The
        /// method returns before the saves finish, and the caller never sees their exceptions.
        /// </summary>
        void SaveModelsAndTags(List<DFMDataWizardItemModel> _models, List<DFMDataWizardItemTagModel> _tags)
        {
            if (_models != null)
            {
                foreach (var _model in _models)
                {
                    Task.Run(async () =>
                    {
                        await DFMDataWizardItemDataStoreLocal.Instance.SaveItemAsync(_model);
                    });
                }
            }
            if (_tags != null)
            {
                foreach (var tag in _tags)
                {
                    Task.Run(async () =>
					{
                        await DFMDataWizardItemTagDataStoreLocal.Instance.SaveItemAsync(tag);

					});
                }
            }
        }

		/// <summary>
		/// Returns an empty list when either input is null or empty. Otherwise it makes one view
		/// model per item, in the same order as the items.
		/// </summary>
		async Task<List<DFMDataWizardItemViewModel>> GenerateViewModelsFromModelsAndTags(List<DFMDataWizardItemModel> _models, List<DFMDataWizardItemTagModel> _tags)
		{
			List<DFMDataWizardItemViewModel> _viewmodels = new List<DFMDataWizardItemViewModel>();
            if (_models != null && _tags!=null && _models.Count > 0 && _tags.Count > 0)
            {
				_viewmodels.Clear();
                foreach (DFMDataWizardItemModel _item in _models)
                {
                    DFMDataWizardItemViewModel _viewmodel = new DFMDataWizardItemViewModel
                    {
                        Id = _item.Id,
                        Dateregistered = _item.Dateregistered,
                        Dateupdated = _item.Dateupdated,
                        Idowner = _item.Idowner,
                        Iditem = _item.Iditem,
                        Type = _item.Type,
                        Origin = _item.Origin,
                        Priority = _item.Priority,
                        Due = _item.Due,
                        Dayofweek = _item.Dayofweek,
                        Description = _item.Description,
                        Note = _item.Note,
                        Favorite = _item.Favorite,
                        Accomplished = _item.Accomplished,
                        Deleted = _item.Deleted,
                        Active = _item.Active,
                    };

                    // Used when no tag with a non-null Description matches the item.
                    string _category = "General";

                    foreach (DFMDataWizardItemTagModel tag in _tags)
                    {
                        // A tag matches on the item's Id, not its Iditem. If several tags match,
                        // the last non-null one wins: tags "Work", null, "Home" for the same Id
                        // give "Home".
                        if (tag.Iditem == _viewmodel.Id)
                        {
                            if (tag.Description != null)
                            {
                                _category = tag.Description;
                            }
                        }
                    }

                    _viewmodel.Category = _category;

                    _viewmodels.Add(_viewmodel);
                }
                return _viewmodels;
            }
            return _viewmodels;
        }


        /// <summary>
        /// Returns every cached view model whose Iditem equals idItem, or an empty list if none
        /// match. It never starts initialization itself.
        /// </summary>
        public async Task<List<DFMDataWizardItemViewModel>> GetRelatedViewModelsAsync(string idItem)
        {
            List<DFMDataWizardItemViewModel> viewmodels = new List<DFMDataWizardItemViewModel>();

            foreach (DFMDataWizardItemViewModel viewmodel in DFMDataWizardItemManagerV2.ViewModels)
            {
                if (viewmodel.Iditem == idItem)
                {
                    viewmodels.Add(viewmodel);
                }
            }

            return viewmodels;
        }

        public async override Task<List<DFMDataWizardItemViewModel>> GetViewModelsAsync()
        {
            // When initialization succeeds here, the fresh list is returned without a background
            // sync. When it fails or is already running, execution falls through and returns the
            // current, possibly empty, list.
            if (!IsInitialized)
            {
                if (await InitViewModels())
                    return DFMDataBaseManager<DFMDataWizardItemViewModel>.ViewModels;
            }

            //get latest data
            Task.Run(async () =>
            {
                await TrySyncViewModelsFromLocalAndRemote();
            });
            return DFMDataBaseManager<DFMDataWizardItemViewModel>.ViewModels;
        }
    }
}
