using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

using Xamarin.Auth;
using Newtonsoft.Json;
using SQLite;

using Cyneno.Modules.Auth;
using Cyneno.Modules.Utility;


namespace Cyneno.Modules.Data {
    /// <summary>
    /// IDataStore<DFMDataQuoteModel>.
    /// 
    /// data store to access quote model data by local with SQLite 
    /// </summary>
    internal class DFMDataQuoteDataStoreLocal : DFMDataBaseDataStore<DFMDataQuoteModel> {
        /// <summary>Singleton instance</summary>
        private static DFMDataQuoteDataStoreLocal _instance;

        /// <summary>SQLite connection</summary>
        private readonly SQLiteAsyncConnection database;


        /// <summary>Get singleton instance; generate singleton instance if it is null</summary>
        public static DFMDataQuoteDataStoreLocal Instance {

            get {
                if (_instance == null) {

                    _instance = new DFMDataQuoteDataStoreLocal();
                }
                return _instance;
            }
        }


        /// <summary>
        /// Construct an instance
        /// </summary>
        private DFMDataQuoteDataStoreLocal() {
            // Quotes live in their own SQLite file, separate from the other model types, with
            // DateTime stored as ticks.
            this.database = new SQLiteAsyncConnection(
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    DFMDataConstants.DatabaseFileNameQuote),
                storeDateTimeAsTicks: true
                );
            // Blocks until the table exists so the first query cannot run against a missing table.
            this.database.CreateTableAsync<DFMDataQuoteModel>().Wait();
        }

        /// <summary>
        /// Read DFMDataQuoteModel list from local
        /// </summary>
        public override async Task<List<DFMDataQuoteModel>> GetItemsAsync() {
            return await database.Table<DFMDataQuoteModel>().ToListAsync();
        }

        /// <summary>
        /// Read DFMDataQuoteModel by id from local
        /// </summary>
        /// <param name="id">model id</param>
        /// <returns>a DFMDataQuoteModel instance</returns>
        public override async Task<DFMDataQuoteModel> GetItemAsync(string id) {
            // Null when no row has this id.
            return await database.Table<DFMDataQuoteModel>().Where(i => i.Id == id).FirstOrDefaultAsync();
        }

        public override async Task<int> SaveItemAsync(DFMDataQuoteModel item) {
            // Replaces an existing row with the same primary key instead of adding a duplicate.
            return await database.InsertOrReplaceAsync(item);
        }

        public override async Task<int> DeleteItemAsync(DFMDataQuoteModel item) {
            return await database.DeleteAsync(item);
        }

        public override async Task<int> DeleteAllAsync() {
            // Clears every quote row. SaveModels relies on this before it writes a fresh set.
            return await database.DeleteAllAsync<DFMDataQuoteModel>();
        }
    }


    /// <summary>
    /// IDataStore<DFMDataQuoteModel>.
    /// 
    /// data store to access quote model data by remote as rest api
    /// </summary>
    internal class DFMDataQuoteDataStoreRemote : DFMDataBaseDataStore<DFMDataQuoteModel> {
        /// <summary>Singleton instance</summary>
        private static DFMDataQuoteDataStoreRemote _instance;


        /// <summary>Get singleton instance; generate singleton instance if it is null</summary>
        public static DFMDataQuoteDataStoreRemote Instance {

            get {
                if (_instance == null) {

                    _instance = new DFMDataQuoteDataStoreRemote();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Construct an instance
        /// </summary>
        private DFMDataQuoteDataStoreRemote() {
        }

        /// <summary>
        /// Post quote read request
        /// 
        /// API
        /// method : POST
        /// requestParams : null
        /// body : null
        /// responseText : quote object json list
        /// </summary>
        /// <returns>a boolean value of the request</returns>
        private async Task<bool> SelectQuote() {
            // A signed-in account is required. Without one, no request is made and both read
            // methods return null.
            if (DFMAuthManager.Instance.DFMAccount == null) return false;

            try {
                DFMAuthOAuth2Request req = new DFMAuthOAuth2Request(
                    "POST", new Uri(DFMAuthConstants.APIRoot + DFMAuthConstants.QuoteMultiSelect),
                    null, DFMAuthManager.Instance.DFMAccount);

                Response res = await req.GetResponseAsync();
                string resText = await res.GetResponseTextAsync();
                // Models is static per model type, so this replaces the list any earlier call
                // returned.
                DFMDataBaseDataStore<DFMDataQuoteModel>.Models = JsonConvert.DeserializeObject<List<DFMDataQuoteModel>>(resText);
                DFMUtilityLog.LogLine("Quote : " + DFMDataBaseDataStore<DFMDataQuoteModel>.Models[0].Description);
                return true;

            } catch (Exception e) {
                // The full exception text is logged and the caller receives null.
                DFMUtilityLog.LogLine("Quote Exeption : " + e.ToString());
                return false;
            }
        }


        public override async Task<List<DFMDataQuoteModel>> GetItemsAsync() {
            // Every call sends a new request; nothing is cached between calls.
            if (await SelectQuote()) { return DFMDataBaseDataStore<DFMDataQuoteModel>.Models; }
            return null;
        }

        public override async Task<DFMDataQuoteModel> GetItemAsync(string id) {
            // Returns the quote with this id from a fresh response, or null when it has none.
            if (await SelectQuote()) { return DFMDataBaseDataStore<DFMDataQuoteModel>.Models.FirstOrDefault(i => i.Id == id); }
            return null;
        }
    }
}
