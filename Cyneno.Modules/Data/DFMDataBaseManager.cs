using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cyneno.Modules.Data {
    /// <summary>
    /// Base of the view-model managers; ViewModels and IsInitialized are shared by all managers of T.
    /// </summary>
    public class DFMDataBaseManager<T> {
        public static List<T> ViewModels { get; set; }

        public static bool IsInitialized { get; set; }

        public virtual Task<bool> InitViewModels() {
            IsInitialized = true;
            return Task.FromResult(true);
        }

        public virtual Task<List<T>> GetViewModelsAsync() {
            return Task.FromResult(ViewModels);
        }
    }
}
