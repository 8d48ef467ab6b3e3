// Stand-in for Xamarin.Auth's Account (the package is not served): a signed-in account's properties.
using System.Collections.Generic;

namespace Xamarin.Auth
{
    public class Account
    {
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }
}
