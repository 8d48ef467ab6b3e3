using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cyneno.Modules.Data {
    /// <summary>
    /// Base of the local and remote stores of one model type; Models is shared by all stores of T.
    /// </summary>
    public class DFMDataBaseDataStore<T> {
        public static List<T> Models { get; set; }

        public virtual Task<List<T>> GetItemsAsync() {
            return Task.FromResult(Models);
        }

        public virtual Task<T> GetItemAsync(string id) {
            return Task.FromResult(default(T));
        }

        public virtual Task<int> SaveItemAsync(T item) {
            return Task.FromResult(0);
        }

        public virtual Task<int> DeleteItemAsync(T item) {
            return Task.FromResult(0);
        }

        public virtual Task<int> DeleteAllAsync() {
            return Task.FromResult(0);
        }
    }
}
