using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Cyneno.Modules.Utility;


namespace Cyneno.Modules.Data {
    /// <summary>
    /// Singleton DFMDataBaseManager<DFMDataExampleViewModel>.
    /// 
    /// manager to access example viewmodel
    /// </summary>
    public class DFMDataExampleManager : DFMDataBaseManager<DFMDataExampleViewModel> {
        /// <summary>Singleton instance</summary>
        private static DFMDataExampleManager _instance;


        /// <summary>Get singleton instance; generate singleton instance if it is null</summary>
        public static DFMDataExampleManager Instance {

            get {
                if (_instance == null) {

                    _instance = new DFMDataExampleManager();
                }
                return _instance;
            }
        }


        /// <summary>
        /// Construct an instance
        /// </summary>
        private DFMDataExampleManager() {
            // Sets up the shared list. Later methods replace it with a new list instead of changing
            // it, so a list already handed to a caller is left as it is.
            DFMDataBaseManager<DFMDataExampleViewModel>.ViewModels = new List<DFMDataExampleViewModel>();
        }

        /// <summary>
        /// Generate viewmodels by tag
        /// 
        /// load models by type and tag from remote 
        /// generate viewmodels
        /// save models as local
        /// </summary>
        /// <param name="type">model type</param>
        /// <param name="tag">model type and tag</param>
        /// <returns>a boolean value of generation</returns>
        private async Task<bool> GenerateViewModelsFromRemote(string type, string tag) {
            try {
                // Null from the remote store means the request failed.
                List<DFMDataExampleModel> _models = await DFMDataExampleDataStoreRemote.Instance.GetItemsByTypeAndTagAsync(type, tag);

                // The null-conditional treats null like an empty result. Only a non-empty result
                // replaces what is shown.
                if (_models?.Count > 0) {
                    // Replaced only after new data has arrived, so a failed fetch keeps the
                    // previous view models.
                    List<DFMDataExampleViewModel> _viewModels = new List<DFMDataExampleViewModel>();

                    foreach (DFMDataExampleModel _model in _models) {
                        DFMDataExampleViewModel _viewModel = new DFMDataExampleViewModel {
                            Id = _model.Id,
                            Description = _model.Description,
                            Type = _model.Type,
                            Tag = _model.Tag,
                            Priority = _model.Priority
                        };

                        _viewModels.Add(_viewModel);

                        // The save is not awaited, so this method can return before the rows reach
                        // the local file.
                        Task.Run(async () => {
                            await DFMDataExampleDataStoreLocal.Instance.SaveItemAsync(_model);
                        });
                    }
                    DFMDataBaseManager<DFMDataExampleViewModel>.ViewModels = _viewModels;

                    return true;
                }
            }
            catch {
                return false;
            }
            // An empty or missing result gives false.
            return false;
        }

        /// <summary>
        /// Generate viewmodels from models
        ///
        /// create viewmodels by models
        /// </summary>
        /// <param name="_models">model list</param>
        /// <returns>viewmodel list</returns>
        private async Task<List<DFMDataExampleViewModel>> GenerateViewModelsFromModels(List<DFMDataExampleModel> _models) {
            // Null or empty input falls through to the base implementation.
            if (_models?.Count > 0) {
                List<DFMDataExampleViewModel> _viewModels = new List<DFMDataExampleViewModel>();

                foreach (DFMDataExampleModel _model in _models) {
                    DFMDataExampleViewModel _viewModel = new DFMDataExampleViewModel {
                        Id = _model.Id,
                        Description = _model.Description,
                        Type = _model.Type,
                        Tag = _model.Tag,
                        Priority = _model.Priority
                    };

                    _viewModels.Add(_viewModel);
                }
                DFMDataBaseManager<DFMDataExampleViewModel>.ViewModels = _viewModels;

                return _viewModels;
            }
            return await base.GetViewModelsAsync();
        }

        /// <summary>
        /// Load viewmodels by type and tag
        /// 
        /// Load viewmodels from local 
        /// if local data is not exist
        ///     generate viewmodels from remote
        /// if exist
        ///     generate viewmodels from models
        ///     and refresh from remote in the background
        /// </summary>
        /// <param name="type">model type</param>
        /// <param name="tag">model type and tag</param>
        /// <returns>viewmodel list</returns>
        public async Task<List<DFMDataExampleViewModel>> GetViewModelsByTypeAndTagAsync(string type, string tag) {
            // The local store always returns a list, so an empty table shows up as Count 0.
            List<DFMDataExampleModel> _models =
                await DFMDataExampleDataStoreLocal.Instance.GetItemsAsync(type, tag);

            // Only when nothing is stored locally does the caller wait for the remote; otherwise
            // local rows are shown right away.
            if (_models?.Count == 0) {
                if (await GenerateViewModelsFromRemote(type, tag)) {
                    DFMUtilityLog.LogLine("Example from Remote : " + type + " " + tag);

                    return DFMDataBaseManager<DFMDataExampleViewModel>.ViewModels;
                }
                return await base.GetViewModelsAsync();
            }

            DFMUtilityLog.LogLine("Example from Local : " + type + " " + tag);

            // Background refresh, not awaited. When it succeeds it replaces ViewModels with a new
            // list, leaving the one returned here as it is, and saves rows for later calls.
            Task.Run(async () => {
                return await GenerateViewModelsFromRemote(type, tag);
            });

            return await GenerateViewModelsFromModels(_models);
        }
    }
}
