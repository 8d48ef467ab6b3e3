/*
 * Extends Xamarin.Auth's OAuth2Request with extra headers and an optional JSON body. Both are only
 * stored here and take effect when CreateRequestMessage builds the HttpRequestMessage, so set them
 * before the request is sent.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Xamarin.Auth;

namespace Cyneno.Modules.Auth {
    /// <summary>
    /// A request signed with the account's token, with the extra headers and JSON body some endpoints take.
    /// </summary>
    public class DFMAuthOAuth2Request : OAuth2Request {
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        private string _body;

        public DFMAuthOAuth2Request(string method, Uri url, IDictionary<string, string> parameters, Account account)
            : base(method, url, parameters, account) {
        }

        public void AddRequestHeader(string name, string value) {
            // Setting the same name again replaces the earlier value, so each name gives at most
            // one header.
            _headers[name] = value;
        }

        public void SetRequestBody(string body) {
            _body = body;
        }

        protected override HttpRequestMessage CreateRequestMessage() {
            var message = base.CreateRequestMessage();
            foreach (var header in _headers) {
                // The JSON content type comes from the StringContent below, not from these request
                // headers.
                message.Headers.Add(header.Key, header.Value);
            }
            // With no body, the base message's content is left as the base class built it.
            if (_body != null) {
                message.Content = new StringContent(_body, Encoding.UTF8, "application/json");
            }
            return message;
        }
    }
}
