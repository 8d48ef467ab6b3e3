/*
 * Keeps one shared login session for the app, made of a Xamarin.Auth Account, a user record and a
 * token. ProcessLoginAndGetAccessToken first posts the account's profile fields to a user-insert
 * endpoint, which returns the server-side user and its Id. It then sends that Id and the SSO id in
 * a password-grant request for an access token. On success, the token and server fields are
 * written into the account's properties and saved under the app's service name. FindAccount later
 * rebuilds the user from that saved account, CheckToken calls a quote endpoint with the account,
 * and DeleteAccounts clears both the memory and the store.
 */
using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Auth;
using Cyneno.Modules.Utility;

namespace Cyneno.Modules.Auth {
    public class DFMAuthManager {

        /// <summary>
        /// Created on the first read of Instance and reused afterwards, so every caller shares the
        /// same account, user and token.
        /// </summary>
        private static DFMAuthManager _instance = null;

        public static DFMAuthManager Instance {
            get {
                if (_instance == null) {
                    _instance = new DFMAuthManager ();
                }
                return _instance;
            }
        }

        public Account DFMAccount { get; set; }

        public DFMAuthUser DFMUser { get; set; }

        internal DFMAuthToken DFMToken { get; set; }

        /// <summary>
        /// Private, so Instance is the only way to get an object. Members start as empty objects,
        /// so DFMAccount is non-null until DeleteAccounts or a caller sets it to null.
        /// </summary>
        private DFMAuthManager () {

            this.DFMAccount = new Account ();
            this.DFMUser = new DFMAuthUser ();
            this.DFMToken = new DFMAuthToken ();
        }

        public async Task<bool> FindAccount () {
            var accounts = await DFMAuthAccountStore.FindAccountsForServiceAsync (DFMAuthConstants.AppNameCyneno);
            // Only the first stored account is used. With none stored, DFMAccount keeps its
            // previous value and the result is false.
            if (accounts.Count > 0) {
                DFMAccount = accounts[0];
                try {
                    // The indexer throws on any missing key, so an account stored without the
                    // server-side fields written by GetCynenoTokens gives false here, even though
                    // DFMAccount has already been replaced.
                    DFMUser = new DFMAuthUser {
                        Id = DFMAccount.Properties["cynenoid"],
                        Email = DFMAccount.Properties["Email"],
                        Password = DFMAccount.Properties["Ssoid"],
                        Name = DFMAccount.Properties["Name"],
                        Type = DFMAccount.Properties["Type"],
                        SSOId = DFMAccount.Properties["Ssoid"],
                        PictureURL = DFMAccount.Properties["PictureUrl"],
                        DateRegistered = DFMAccount.Properties["dateregistered"],
                        DateUpdated = DFMAccount.Properties["dateupdated"]

                    };
                } catch (Exception e) {
                    DFMUtilityLog.LogLine (string.Format ("Exception occured in FindAccount{0}", e));
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The token step runs only after a successful login, because it needs the DFMUser.Id set
        /// there. The result is false if either step fails.
        /// </summary>
        public async Task<bool> ProcessLoginAndGetAccessToken () {
            bool loginSuccess = await ProcessCynenoLogin ();
            if (loginSuccess) {
                loginSuccess = await GetCynenoTokens ();
            }
            return loginSuccess;
        }

        /// <summary>
        /// Shape of the quote endpoint's JSON reply. Only Description is read, and only for the log
        /// line.
        /// </summary>
        [JsonObject]
        class CheckTokenResult {
            [JsonProperty ("id")]
            public string Id { get; set; }

            [JsonProperty ("description")]
            public string Description { get; set; }

            [JsonProperty ("author")]
            public string Author { get; set; }

            [JsonProperty ("priority")]
            public int Priority { get; set; }
        }

        /// <summary>
        /// Gives true whenever the request, reading the body and deserializing all finish without
        /// throwing. Any exception gives false, including a null result from empty text, which
        /// makes the Description access throw.
        /// </summary>
        public async Task<bool> CheckToken () {
            if (DFMAccount == null) {
                return false;
            }
            try {

                var request =
                    new DFMAuthOAuth2Request ("POST", new Uri (DFMAuthConstants.APIRoot + DFMAuthConstants.QuoteSelect), null, DFMAccount);

                var response = await request.GetResponseAsync ();
                var text = await response.GetResponseTextAsync ();


                var result = JsonConvert.DeserializeObject<CheckTokenResult> (text);
                DFMUtilityLog.LogLine ("Check Token Quote : " + result.Description);

                return true;

            } catch (Exception e) {
                DFMUtilityLog.LogLine ("Check Token  Exeption : " + e.ToString ());
                return false;
            }

        }

        /// <summary>
        /// The in-memory members are nulled at once, so CheckToken, both login steps and
        /// GetTodayQuotePriority return false or -1 afterwards. The store deletion is started but
        /// not awaited, so it may still be running when this returns.
        /// </summary>
        public void DeleteAccounts () {

            this.DFMAccount = null;
            this.DFMUser = null;
            this.DFMToken = null;
            DFMAuthAccountStore.DeleteAccountsAsync (DFMAuthConstants.AppNameCyneno);
        }

        private async Task<bool> ProcessCynenoLogin () {
            if (DFMAccount == null) {
                return false;
            }

            string address = DFMAuthConstants.APIRoot + DFMAuthConstants.UserInsert;
            // These reads happen before the try, so an account without Email, Ssoid, Name or Type
            // throws KeyNotFoundException to the caller instead of returning false.
            this.DFMUser = new DFMAuthUser {
                Email = DFMAccount.Properties["Email"],
                Password = DFMAccount.Properties["Ssoid"],
                Name = DFMAccount.Properties["Name"],
                Type = DFMAccount.Properties["Type"],
                SSOId = DFMAccount.Properties["Ssoid"]
            };

            try {
                using HttpClient client = new HttpClient ();
                client.Timeout = new TimeSpan (0, 0, 60);
                client.DefaultRequestHeaders.Accept.Add (new
                    MediaTypeWithQualityHeaderValue ("application/json"));

                client.DefaultRequestHeaders.Add ("clientid",
                        DFMAuthConstants.ClientId);
                client.DefaultRequestHeaders.Add ("clientsecret",
                    DFMAuthConstants.ClientSecret);

                HttpContent content = new StringContent (
                    JsonConvert.SerializeObject (this.DFMUser));
                content.Headers.ContentType = new MediaTypeHeaderValue ("application/json");
                HttpResponseMessage response = await client.PostAsync (address, content);
                string text = await response.Content.ReadAsStringAsync ();
                // The body is read first, but a non-success status still throws here and the
                // method returns false.
                response.EnsureSuccessStatusCode ();

                // The reply replaces DFMUser entirely, so any field the server omits becomes null.
                this.DFMUser = JsonConvert.DeserializeObject<DFMAuthUser> (text);
            } catch (Exception) {
                return false;
            }

            // A reply without an Id counts as a failed login even with a success status.
            // PictureURL is the only field copied back from the account.
            if (this.DFMUser.Id != null) {
                this.DFMUser.PictureURL = DFMAccount.Properties["PictureUrl"];

                return true;
            } else {
                return false;
            }

        }

        /// <summary>
        /// Needs DFMUser.Id and SSOId from ProcessCynenoLogin. Client credentials go in a Basic
        /// Authorization header, and the user's ids go as username and password in a multipart
        /// form.
        /// </summary>
        private async Task<bool> GetCynenoTokens () {
            if (DFMAccount == null) {
                return false;
            }

            string address = DFMAuthConstants.APIRoot + DFMAuthConstants.AccessToken;
            try {
                HttpClient client = new HttpClient ();

                MultipartFormDataContent multiPartContent = new MultipartFormDataContent ();

                string svcCredentials = "Basic " + Convert.ToBase64String (
                    Encoding.Default.GetBytes (DFMAuthConstants.ClientId + ":" + DFMAuthConstants.ClientSecret));
                client.DefaultRequestHeaders.Add ("Authorization", svcCredentials);

                multiPartContent.Add (new StringContent ("password"), "grant_type");
                multiPartContent.Add (new StringContent (DFMUser.Id), "username");
                multiPartContent.Add (new StringContent (DFMUser.SSOId), "password");
                HttpResponseMessage response = await client.PostAsync (address, multiPartContent);

                string jsonResponse = await response.Content.ReadAsStringAsync ();
                // The status code is not checked. Success depends only on whether the parsed reply
                // has an access token, and a null parse result throws, giving false.
                this.DFMToken = JsonConvert.DeserializeObject<DFMAuthToken> (jsonResponse);
                if (this.DFMToken.Access_token != null) {
                    // These keys, including cynenoid and the two dates, are the ones FindAccount
                    // reads back later.
                    DFMAccount.Properties["access_token"] = this.DFMToken.Access_token;
                    DFMAccount.Properties["scope"] = this.DFMToken.Scope;
                    DFMAccount.Properties["usertype"] = this.DFMToken.Usertype;
                    DFMAccount.Properties["userid"] = this.DFMToken.Userid;
                    DFMAccount.Properties["cynenoid"] = DFMUser.Id;
                    DFMAccount.Properties["dateregistered"] = DFMUser.DateRegistered;
                    DFMAccount.Properties["dateupdated"] = DFMUser.DateUpdated;

                    // Deleting before saving leaves exactly one stored account for the service,
                    // which is the first one FindAccount picks.
                    await DFMAuthAccountStore.DeleteAccountsAsync (DFMAuthConstants.AppNameCyneno);
                    await DFMAuthAccountStore.SaveAsync (DFMAccount, DFMAuthConstants.AppNameCyneno);
                    client.Dispose ();
                    return true;
                } else {
                    client.Dispose ();
                    return false;
                }

            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Returns whole days since registration, clamped to 0 for a date in the future. Returns -1
        /// when there is no account or the date is null or unparseable.
        /// </summary>
        public int GetTodayQuotePriority () {
            if (DFMAccount == null) {
                return -1;
            }

            try {
                // AdjustToUniversal converts a string that carries an offset to UTC so it can be
                // compared with UtcNow. For example, a registration 36 hours ago gives diff.Days
                // of 1, and 2.9 days gives 2.
                DateTime registered = DateTime.Parse (DFMUser.DateRegistered, null, DateTimeStyles.AdjustToUniversal);

                var diff = DateTime.UtcNow - registered;
                int days = diff.Days;
                if (days < 0) {
                    days = 0;
                }

                return days;

            } catch {
                return -1;
            }

        }

    }
}
