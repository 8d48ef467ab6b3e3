/*
 * Passes account lookups, saves and deletes by service id to one Xamarin.Auth AccountStore, which
 * the type initializer creates once. Every caller therefore shares the same store. Each method
 * returns that store's task unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Auth;

namespace Cyneno.Modules.Auth {
    /// <summary>
    /// The device's stored accounts, by service id.
    /// </summary>
    internal static class DFMAuthAccountStore {
        private static readonly AccountStore Store = AccountStore.Create();

        public static Task<List<Account>> FindAccountsForServiceAsync(string serviceId) {
            return Store.FindAccountsForServiceAsync(serviceId);
        }

        public static Task DeleteAccountsAsync(string serviceId) {
            return Store.DeleteAccountsAsync(serviceId);
        }

        public static Task SaveAsync(Account account, string serviceId) {
            return Store.SaveAsync(account, serviceId);
        }
    }
}
