/*
 * Keeps the shared list of quote view models filled from the local SQLite store or the remote API,
 * and writes remote results back to the local store. InitViewModels runs one sync, guarded by two
 * static flags. GetViewModelsAsync and GetQuote call it until it succeeds; otherwise they start an
 * unawaited background sync and read the current list. The sync starts the local and remote loads
 * together and returns true as soon as the local load has rows. ClearQuote empties both the table
 * and the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Auth;


namespace Cyneno.Modules.Data {
    public class DFMDataQuoteManagerV2 : DFMDataBaseManager<DFMDataQuoteViewModel> {
        private static DFMDataQuoteManagerV2 _instance;
        public static DFMDataQuoteManagerV2 Instance {
            get {
                if (_instance == null)
                    _instance = new DFMDataQuoteManagerV2();
                return _instance;
            }
        }

        private DFMDataQuoteManagerV2() {
            DFMDataBaseManager<DFMDataQuoteViewModel>.ViewModels = new List<DFMDataQuoteViewModel>();
        }

        /// <summary>
        /// Set while a sync is awaited, so an overlapping call returns false at once instead of
        /// waiting or starting a second sync. It is reset on failure, which lets a later call
        /// retry.
        /// </summary>
        private static bool IsInitializing;
        public override async Task<bool> InitViewModels() {
            if (DFMDataBaseManager<DFMDataQuoteViewModel>.IsInitialized)
                return false;

            if (IsInitializing)
                return false;

            IsInitializing = true;
            
            bool isSynced = await TrySyncViewModelsFromLocalAndRemote();

            if (isSynced) {
                DFMDataBaseManager<DFMDataQuoteViewModel>.IsInitialized = true;
                IsInitializing = false;
                return true;
            }

            IsInitializing = false;
            return false;
        }

        /// <summary>
        /// Both tasks start before either is awaited, so the remote request always runs. When local
        /// rows exist, the method returns without awaiting it. If the remote load later gets rows,
        /// it still replaces ViewModels and rewrites the table.
        /// </summary>
        private async Task<bool> TrySyncViewModelsFromLocalAndRemote() {
            Task<bool> localTask = TryGenerateViewModelsFromLocal();
            Task<bool> remoteTask = TryGenerateViewModelsFromRemote();

            if (await localTask) {
                return true;
            }

            if (await remoteTask) {
                return true;
            }

            return false;
        }

        private async Task<bool> TryGenerateViewModelsFromLocal() {
            List<DFMDataQuoteModel> dataModels = await DFMDataQuoteDataStoreLocal.Instance.GetItemsAsync();

            // A null or empty table counts as no data, so the caller falls back to the remote
            // result.
            if (dataModels == null) return false;
            if (dataModels.Count <= 0) return false;

            DFMDataBaseManager<DFMDataQuoteViewModel>.ViewModels = await GenerateViewModelsFromModels(dataModels);

            return true;
        }

        private async Task<bool> TryGenerateViewModelsFromRemote() {
            List<DFMDataQuoteModel> models = await DFMDataQuoteDataStoreRemote.Instance.GetItemsAsync();

            if (models == null) return false;
            if (models.Count <= 0) return false;

            DFMDataBaseManager<DFMDataQuoteViewModel>.ViewModels = await GenerateViewModelsFromModels(models);

            // SaveModels awaits the table delete, then queues each insert on the thread pool
            // without awaiting it. It can return before the rows are written.
            await SaveModels(models);

            return true;
        }

        /// <summary>
        /// Copies Id, Description, Author and Priority into new view models. A null or empty input
        /// gives an empty list, never null.
        /// </summary>
        private async Task<List<DFMDataQuoteViewModel>> GenerateViewModelsFromModels(List<DFMDataQuoteModel> models) {
            List<DFMDataQuoteViewModel> viewModels = new List<DFMDataQuoteViewModel> { };

            if (models != null) {
                if (models.Count > 0) {
                    viewModels.Clear();

                    foreach (DFMDataQuoteModel model in models) {
                        DFMDataQuoteViewModel viewModel = new DFMDataQuoteViewModel {
                            Id = model.Id,
                            Description = model.Description,
                            Author = model.Author,
                            Priority = model.Priority
                        };

                        viewModels.Add(viewModel);
                    }
                }
            }
            
            return viewModels;
        }

        private async Task SaveModels(List<DFMDataQuoteModel> models) {
            if (models != null) {
                await DFMDataQuoteDataStoreLocal.Instance.DeleteAllAsync();

                foreach (DFMDataQuoteModel model in models) {
                    Task.Run(async () => {
                        await DFMDataQuoteDataStoreLocal.Instance.SaveItemAsync(model);
                    });
                }
            }
        }

        /// <summary>
        /// When init fails, this still falls through, starts a background sync and returns the
        /// current list, which may be empty.
        /// </summary>
        public override async Task<List<DFMDataQuoteViewModel>> GetViewModelsAsync() {
            if (!DFMDataBaseManager<DFMDataQuoteViewModel>.IsInitialized) {
                if (await InitViewModels()) {
                    return DFMDataBaseManager<DFMDataQuoteViewModel>.ViewModels;
                }
            }

            // durty check
            Task.Run(async () => {
                await TrySyncViewModelsFromLocalAndRemote();
            });

            return DFMDataBaseManager<DFMDataQuoteViewModel>.ViewModels;
        }

        public async Task<DFMDataQuoteViewModel> GetQuote(int quotePriority) {
            if (!DFMDataBaseManager<DFMDataQuoteViewModel>.IsInitialized) {
                if (await InitViewModels()) {
                    return FindQuoteByPriority(quotePriority);
                }
            }

            // durty check
            Task.Run(async () => {
                await TrySyncViewModelsFromLocalAndRemote();
            });

            return FindQuoteByPriority(quotePriority);
        }

        /// <summary>
        /// Returns the first match in list order. With priorities 3, 1, 3 and an argument of 3, the
        /// first item is returned. An empty list or no match gives null.
        /// </summary>
        private DFMDataQuoteViewModel FindQuoteByPriority(int priority) {
            if (DFMDataBaseManager<DFMDataQuoteViewModel>.ViewModels.Count == 0)
                return null;

            foreach (DFMDataQuoteViewModel viewModel in DFMDataBaseManager<DFMDataQuoteViewModel>.ViewModels) {
                if (viewModel.Priority == priority) {
                    return viewModel;
                }
            }

            return null;
        }

        /// <summary>
        /// IsInitialized is left as it is. Later calls therefore skip InitViewModels and only
        /// refill the list through a background sync.
        /// </summary>
        public async Task ClearQuote() {
            await DFMDataQuoteDataStoreLocal.Instance.DeleteAllAsync();
            DFMDataBaseManager<DFMDataQuoteViewModel>.ViewModels.Clear();
        }
    }
}
