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
    /// IDataStore<DFMDataExampleModel>.
    /// 
    /// data store to access example model data by local with SQLite 
    /// </summary>
    internal class DFMDataExampleDataStoreLocal : DFMDataBaseDataStore<DFMDataExampleModel> {
        /// <summary>Singleton instance</summary>
        private static DFMDataExampleDataStoreLocal _instance;

        /// <summary>SQLite connection</summary>
        private readonly SQLiteAsyncConnection database;


        /// <summary>Get singleton instance; generate singleton instance if it is null</summary>
        public static DFMDataExampleDataStoreLocal Instance {

            get {
                if (_instance == null) {

                    _instance = new DFMDataExampleDataStoreLocal();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Construct an instance
        /// </summary>
        private DFMDataExampleDataStoreLocal() {
            // Each model type has its own SQLite file in the documents folder. DateTime columns
            // are stored as ticks, and this flag must stay the same for files already written in
            // that format.
            this.database = new SQLiteAsyncConnection(
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    DFMDataConstants.DatabaseFileNameExample),
                storeDateTimeAsTicks: true
                );
            // The constructor blocks until the table exists, so every query can run as soon as
            // Instance returns. The table is created only if it is absent.
            this.database.CreateTableAsync<DFMDataExampleModel>().Wait();
        }

        /// <summary>
        /// Read DFMDataExampleModel list from local
        /// </summary>
        public override async Task<List<DFMDataExampleModel>> GetItemsAsync() {
            return await database.Table<DFMDataExampleModel>().ToListAsync();
        }

        /// <summary>
        /// Read DFMDataExampleModel list by type and tag from local
        /// </summary>
        /// <param name="type">model type</param>
        /// <param name="tag">model type and tag</param>
        /// <returns>DFMDataExampleModel list</returns>
        public async Task<List<DFMDataExampleModel>> GetItemsAsync(string type, string tag) {
            // Both type and tag must match exactly. When no row matches, the result is an empty
            // list, not null.
            return await database.Table<DFMDataExampleModel>().Where(i => i.Type == type && i.Tag == tag).ToListAsync();
        }

        /// <summary>
        /// Read DFMDataExampleModel by id from local
        /// </summary>
        /// <param name="id">model id</param>
        /// <returns>a DFMDataExampleModel instance</returns>
        public override async Task<DFMDataExampleModel> GetItemAsync(string id) {
            // Null when no row has this id.
            return await database.Table<DFMDataExampleModel>().Where(i => i.Id == id).FirstOrDefaultAsync();
        } 

        public override async Task<int> SaveItemAsync(DFMDataExampleModel item) {
            // Insert or replace works on the table's primary key. Saving the same id twice leaves
            // one row with the latest values.
            return await database.InsertOrReplaceAsync(item);
        }

        public override async Task<int> DeleteItemAsync(DFMDataExampleModel item) {
            // Deletes by primary key and returns the number of rows removed, which is 0 if the row
            // was absent.
            return await database.DeleteAsync(item);
        }

        public override async Task<int> DeleteAllAsync() {
            // Removes every row but keeps the table.
            return await database.DeleteAllAsync<DFMDataExampleModel>();
        }
    }


    /// <summary>
    /// IDataStore<DFMDataExampleModel>.
    /// 
    /// data store to access example model data by remote as rest api
    /// </summary>
    internal class DFMDataExampleDataStoreRemote : DFMDataBaseDataStore<DFMDataExampleModel> {
        /// <summary>Singleton instance</summary>
        private static DFMDataExampleDataStoreRemote _instance;


        /// <summary>Get singleton instance; generate singleton instance if it is null</summary>
        public static DFMDataExampleDataStoreRemote Instance {

            get {
                if (_instance == null) {

                    _instance = new DFMDataExampleDataStoreRemote();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Construct an instance
        /// </summary>
        private DFMDataExampleDataStoreRemote() {
        }

        /// <summary>
        /// Post example read request
        /// 
        /// API
        /// method : POST
        /// requestParams : null
        /// requestHeaders : { type, tag }
        /// body : null
        /// responseText : example json list
        /// </summary>
        /// <param name="type">model type</param>
        /// <param name="tag">model type and tag</param>
        /// <returns>a boolean value of the request</returns>
        private async Task<bool> SelectExamples(string type, string tag) {
            // Without a tag, no request is sent and GetItemsByTypeAndTagAsync returns null.
            if (tag == null) return false;

            try {
                DFMAuthOAuth2Request request = new DFMAuthOAuth2Request(
                    "POST", new Uri(DFMAuthConstants.APIRoot + DFMAuthConstants.ExampleSelect),
                    null, DFMAuthManager.Instance.DFMAccount);

                // The filter is sent in request headers; the body stays empty.
                request.AddRequestHeader("type", type);
                request.AddRequestHeader("tag", tag);

                Response response = await request.GetResponseAsync();
                string response_text = await response.GetResponseTextAsync();
                // Models is static on DFMDataBaseDataStore<DFMDataExampleModel>, so the local and
                // remote stores of this model type share the list.
                DFMDataBaseDataStore<DFMDataExampleModel>.Models = JsonConvert.DeserializeObject<List<DFMDataExampleModel>>(response_text);

                // Each row is stamped with the requested type and tag. Once the row is saved
                // locally, GetItemsAsync(type, tag) can find it.
                foreach (DFMDataExampleModel model in DFMDataBaseDataStore<DFMDataExampleModel>.Models) {
                    model.Type = type;
                    model.Tag = tag;
                }
                return true;

            } catch {
                // Any failure in the request or the JSON parsing becomes false, and the caller
                // returns null.
                return false;
            }
        }

        /// <summary>
        /// Read DFMDataExampleModel list by type and tag from remote
        /// </summary>
        /// <param name="type">model type</param>
        /// <param name="tag">model type and tag</param>
        /// <returns>DFMDataExampleModel list</returns>
        public async Task<List<DFMDataExampleModel>> GetItemsByTypeAndTagAsync(string type, string tag) {
            if (await SelectExamples(type, tag)) {
                return DFMDataBaseDataStore<DFMDataExampleModel>.Models;
            }
            return null;
        } 
    }
}
