// Stand-in for Xamarin.Auth's account store (the package is not served): the accounts of each service are kept
// as JSON in a file of the app's data folder, so a stored account survives a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Auth
{
    public class AccountStore
    {
        private static readonly object FileLock = new object();

        private static string FilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "accounts.json");

        public static AccountStore Create()
        {
            return new AccountStore();
        }

        public Task<List<Account>> FindAccountsForServiceAsync(string serviceId)
        {
            var accounts = new List<Account>();
            if (Read().TryGetValue(serviceId, out var stored))
            {
                foreach (var properties in stored)
                {
                    accounts.Add(new Account { Properties = properties });
                }
            }
            return Task.FromResult(accounts);
        }

        public Task SaveAsync(Account account, string serviceId)
        {
            lock (FileLock)
            {
                var all = Read();
                if (!all.ContainsKey(serviceId))
                {
                    all[serviceId] = new List<Dictionary<string, string>>();
                }
                // Each save adds another entry for the service, even when that account is already
                // stored, unlike Xamarin.Auth, which replaces the stored account with the same
                // username.
                all[serviceId].Add(new Dictionary<string, string>(account.Properties));
                Write(all);
            }
            return Task.CompletedTask;
        }

        public Task DeleteAccountsAsync(string serviceId)
        {
            lock (FileLock)
            {
                var all = Read();
                if (all.Remove(serviceId))
                {
                    Write(all);
                }
            }
            return Task.CompletedTask;
        }

        private static Dictionary<string, List<Dictionary<string, string>>> Read()
        {
            try
            {
                lock (FileLock)
                {
                    if (File.Exists(FilePath))
                    {
                        return JsonConvert.DeserializeObject<Dictionary<string, List<Dictionary<string, string>>>>(File.ReadAllText(FilePath))
                               ?? new Dictionary<string, List<Dictionary<string, string>>>();
                    }
                }
            }
            catch (Exception)
            {
                // An unreadable store counts as empty.
            }
            return new Dictionary<string, List<Dictionary<string, string>>>();
        }

        private static void Write(Dictionary<string, List<Dictionary<string, string>>> all)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(all));
        }
    }
}
