// Stand-in for Xamarin.Auth's Response (the package is not served): the reply of an OAuth2Request.
using System.Net.Http;
using System.Threading.Tasks;

namespace Xamarin.Auth
{
    public class Response
    {
        private readonly HttpResponseMessage _message;

        public Response(HttpResponseMessage message)
        {
            _message = message;
        }

        public Task<string> GetResponseTextAsync()
        {
            return _message.Content.ReadAsStringAsync();
        }
    }
}
