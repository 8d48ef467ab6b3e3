using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Net.Http;

using Xamarin.Auth;
using Newtonsoft.Json;
using SQLite;

using Cyneno.Modules.Auth;


namespace Cyneno.Modules.Data {
    /// <summary>
    /// IDataStore<DFMDataWizardItemModel>.
    /// 
    /// data store to access wizard item model data by local with SQLite 
    /// </summary>
    internal class DFMDataWizardItemDataStoreLocal : DFMDataBaseDataStore<DFMDataWizardItemModel> {
        /// <summary>Singleton instance</summary>
        private static DFMDataWizardItemDataStoreLocal _instance;

        /// <summary>SQLite connection</summary>
        private readonly SQLiteAsyncConnection database;


        /// <summary>Get singleton instance; generate singleton instance if it is null</summary>
        public static DFMDataWizardItemDataStoreLocal Instance {

            get {
                if (_instance == null) {

                    _instance = new DFMDataWizardItemDataStoreLocal();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Construct an instance
        /// </summary>
        private DFMDataWizardItemDataStoreLocal() {
            // Wizard items have their own SQLite file, with DateTime stored as ticks.
            this.database = new SQLiteAsyncConnection(
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    DFMDataConstants.DatabaseFileNameWizardItem),
                storeDateTimeAsTicks: true
                );
            // Blocks until the table exists so queries can run right after Instance returns.
            this.database.CreateTableAsync<DFMDataWizardItemModel>().Wait();
        }

        /// <summary>
        /// Read DFMDataWizardItemModel list from local
        /// </summary>
        public override async Task<List<DFMDataWizardItemModel>> GetItemsAsync() {
            return await database.Table<DFMDataWizardItemModel>().ToListAsync();
        }

        /// <summary>
        /// Read DFMDataWizardItemModel list by item id from local
        /// </summary>
        /// <param name="idItem">item id</param>
        /// <returns>DFMDataWizardItemModel list</returns>
        public async Task<List<DFMDataWizardItemModel>> GetRelatedItemsAsync(string idItem) {
            // All rows whose Iditem matches. The result is an empty list when there are none.
            return await database.Table<DFMDataWizardItemModel>().Where(i => i.Iditem == idItem).ToListAsync();
        }

        /// <summary>
        /// Read DFMDataWizardItemModel by id from local
        /// </summary>
        /// <param name="id">model id</param>
        /// <returns>a DFMDataWizardItemModel instance</returns>
        public override async Task<DFMDataWizardItemModel> GetItemAsync(string id) {
            // Null when no row has this id.
            return await database.Table<DFMDataWizardItemModel>().Where(i => i.Id == id).FirstOrDefaultAsync();
        }

        public override async Task<int> SaveItemAsync(DFMDataWizardItemModel item) {
            // Keyed on the primary key, so saving again updates the row instead of adding another.
            return await database.InsertOrReplaceAsync(item);
        }

        public override async Task<int> DeleteItemAsync(DFMDataWizardItemModel item) {
            // Returns the number of rows removed, which is 0 if the row was absent.
            return await database.DeleteAsync(item);
        }

        public override async Task<int> DeleteAllAsync() {
            // Removes every row but keeps the table.
            return await database.DeleteAllAsync<DFMDataWizardItemModel>();
        }
    }


    /// <summary>
    /// IDataStore<DFMDataWizardItemModel>.
    /// 
    /// data store to access wizard item model data by remote as rest api
    /// </summary>
    internal class DFMDataWizardItemDataStoreRemote : DFMDataBaseDataStore<DFMDataWizardItemModel> {
        /// <summary>Singleton instance</summary>
        private static DFMDataWizardItemDataStoreRemote _instance;


        /// <summary>Get singleton instance; generate singleton instance if it is null</summary>
        public static DFMDataWizardItemDataStoreRemote Instance {

            get {
                if (_instance == null) {

                    _instance = new DFMDataWizardItemDataStoreRemote();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Construct an instance
        /// </summary>
        private DFMDataWizardItemDataStoreRemote() {
        }

        /// <summary>
        /// Post wizard item read request
        /// 
        /// API
        /// method : POST
        /// requestParams : null
        /// requestHeaders : { clientid, clientsecret }
        /// body : null
        /// responseText : wizard item object json list
        /// </summary>
        /// <returns>a boolean value of the request</returns>
        private async Task<bool> SelectWizardItems() {
            try {
                var uri = DFMAuthConstants.APIRoot + DFMAuthConstants.SampleSelect;
                // A client is created for each call with a 60-second timeout. A slower response
                // throws TaskCanceledException, which the catch below receives.
                using var client = new HttpClient { Timeout = new TimeSpan(0, 0, 60) };
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                // This endpoint is called with the client id and client secret headers instead of
                // the user account, so no sign-in is needed.
                client.DefaultRequestHeaders.Add("clientid", DFMAuthConstants.ClientId);
                client.DefaultRequestHeaders.Add("clientsecret", DFMAuthConstants.ClientSecret);

                // A POST with no content, since the service reads everything from the headers.
                using var response = await client.PostAsync(uri, null);
                var responseText = await response.Content.ReadAsStringAsync();

                // The status is checked before parsing. A non-success reply throws
                // HttpRequestException, and Models is not replaced by an error body.
                response.EnsureSuccessStatusCode();

                // Models is static per model type, so it is shared with the local wizard item
                // store.
                DFMDataBaseDataStore<DFMDataWizardItemModel>.Models = JsonConvert.DeserializeObject<List<DFMDataWizardItemModel>>(responseText);

            }
            catch (Exception ex) {
                ex.ToString();
                return false;
            }
            return true;
        }


        public override async Task<List<DFMDataWizardItemModel>> GetItemsAsync() {
            if (await SelectWizardItems()) { return DFMDataBaseDataStore<DFMDataWizardItemModel>.Models; }
            return null;
        }
    }


    /// <summary>
    /// IDataStore<DFMDataWizardItemTagModel>.
    /// 
    /// data store to access wizard item tag model data by local with SQLite 
    /// </summary>
    internal class DFMDataWizardItemTagDataStoreLocal : DFMDataBaseDataStore<DFMDataWizardItemTagModel> {
        /// <summary>Singleton instance</summary>
        private static DFMDataWizardItemTagDataStoreLocal _instance;

        /// <summary>SQLite connection</summary>
        private readonly SQLiteAsyncConnection database;


        /// <summary>Get singleton instance; generate singleton instance if it is null</summary>
        public static DFMDataWizardItemTagDataStoreLocal Instance {

            get {
                if (_instance == null) {

                    _instance = new DFMDataWizardItemTagDataStoreLocal();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Construct an instance
        /// </summary>
        private DFMDataWizardItemTagDataStoreLocal() {
            // Wizard item tags have their own SQLite file, separate from the wizard items.
            this.database = new SQLiteAsyncConnection(
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    DFMDataConstants.DatabaseFileNameWizardItemTag),
                storeDateTimeAsTicks: true
                );
            // Blocks until the table exists so queries can run right after Instance returns.
            this.database.CreateTableAsync<DFMDataWizardItemTagModel>().Wait();
        }

        /// <summary>
        /// Read DFMDataWizardItemTagModel list from local
        /// </summary>
        public override async Task<List<DFMDataWizardItemTagModel>> GetItemsAsync() {
            return await database.Table<DFMDataWizardItemTagModel>().ToListAsync();
        }

        /// <summary>
        /// Read DFMDataWizardItemTagModel list by item id from local
        /// </summary>
        /// <param name="idItem">item id</param>
        /// <returns>DFMDataWizardItemTagModel list</returns>
        public async Task<List<DFMDataWizardItemTagModel>> GetRelatedItemsAsync(string idItem) {
            // Tags whose Iditem matches. The result is an empty list when there are none.
            return await database.Table<DFMDataWizardItemTagModel>().Where(i => i.Iditem == idItem).ToListAsync();
        }

        /// <summary>
        /// Read DFMDataWizardItemTagModel by id from local
        /// </summary>
        /// <param name="id">model id</param>
        /// <returns>a DFMDataWizardItemTagModel instance</returns>
        public override async Task<DFMDataWizardItemTagModel> GetItemAsync(string id) {
            // Null when no row has this id.
            return await database.Table<DFMDataWizardItemTagModel>().Where(i => i.Id == id).FirstOrDefaultAsync();
        }

        public override async Task<int> SaveItemAsync(DFMDataWizardItemTagModel item) {
            // Keyed on the primary key, so saving again updates the row instead of adding another.
            return await database.InsertOrReplaceAsync(item);
        }

        public override async Task<int> DeleteItemAsync(DFMDataWizardItemTagModel item) {
            // Returns the number of rows removed, which is 0 if the row was absent.
            return await database.DeleteAsync(item);
        }

        public override async Task<int> DeleteAllAsync() {
            // Removes every tag row but keeps the table.
            return await database.DeleteAllAsync<DFMDataWizardItemTagModel>();
        }
    }


    /// <summary>
    /// IDataStore<DFMDataWizardItemTagModel>.
    /// 
    /// data store to access wizard item tag model data by remote as rest api
    /// </summary>
    internal class DFMDataWizardItemTagDataStoreRemote : DFMDataBaseDataStore<DFMDataWizardItemTagModel> {
        /// <summary>Singleton instance</summary>
        private static DFMDataWizardItemTagDataStoreRemote _instance;


        /// <summary>Get singleton instance; generate singleton instance if it is null</summary>
        public static DFMDataWizardItemTagDataStoreRemote Instance {

            get {
                if (_instance == null) {

                    _instance = new DFMDataWizardItemTagDataStoreRemote();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Construct an instance
        /// </summary>
        private DFMDataWizardItemTagDataStoreRemote() {
        }

        /// <summary>
        /// Post wizard item tag read request
        /// 
        /// API
        /// method : POST
        /// requestParams : null
        /// requestHeaders : { clientid, clientsecret }
        /// body : null
        /// responseText : wizard item tag object json list
        /// </summary>
        /// <returns>a boolean value of the request</returns>
        private async Task<bool> SelectWizardItemTags() {
            try {
                var uri = DFMAuthConstants.APIRoot + DFMAuthConstants.SampleTagSelect;
                // A new client with a 60-second timeout. A timeout throws TaskCanceledException,
                // which the catch below receives.
                using var client = new HttpClient { Timeout = new TimeSpan(0, 0, 60) };
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                // Client credential headers are used, so the call does not depend on a signed-in
                // account.
                client.DefaultRequestHeaders.Add("clientid", DFMAuthConstants.ClientId);
                client.DefaultRequestHeaders.Add("clientsecret", DFMAuthConstants.ClientSecret);

                using var response = await client.PostAsync(uri, null);
                var responseText = await response.Content.ReadAsStringAsync();

                // Thrown before parsing, so a non-success reply leaves Models unchanged.
                response.EnsureSuccessStatusCode();

                // Models is static per model type, so it is shared with the local tag store.
                DFMDataBaseDataStore<DFMDataWizardItemTagModel>.Models = JsonConvert.DeserializeObject<List<DFMDataWizardItemTagModel>>(responseText);

            }
            catch (Exception ex) {
                ex.ToString();
                return false;
            }
            return true;
        }


        public override async Task<List<DFMDataWizardItemTagModel>> GetItemsAsync() {
            if (await SelectWizardItemTags()) { return DFMDataBaseDataStore<DFMDataWizardItemTagModel>.Models; }
            return null;
        }
    }
}
