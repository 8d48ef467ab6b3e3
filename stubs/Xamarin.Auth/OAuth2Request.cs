// Stand-in for Xamarin.Auth's OAuth2Request (the package is not served): an HTTP request that carries the
// account's access_token as a bearer token.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Xamarin.Auth
{
    public class OAuth2Request
    {
        private static readonly HttpClient Client = new HttpClient();

        public string Method { get; }
        public Uri Url { get; }
        public IDictionary<string, string> Parameters { get; }
        public Account Account { get; }

        public OAuth2Request(string method, Uri url, IDictionary<string, string> parameters, Account account)
        {
            Method = method;
            Url = url;
            Parameters = parameters;
            Account = account;
        }

        /// <summary>
        /// The message to send; subclasses add their headers and body here.
        /// </summary>
        protected virtual HttpRequestMessage CreateRequestMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(Method), Url);
            if (Parameters != null)
            {
                message.Content = new FormUrlEncodedContent(Parameters);
            }
            if (Account != null && Account.Properties.TryGetValue("access_token", out var token) && token != null)
            {
                message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            return message;
        }

        public virtual async Task<Response> GetResponseAsync()
        {
            return new Response(await Client.SendAsync(CreateRequestMessage()));
        }
    }
}
