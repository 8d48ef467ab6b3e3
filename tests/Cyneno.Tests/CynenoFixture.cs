using Cyneno.Modules.Auth;
using Cyneno.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cyneno.Tests
{
    /// <summary>
    /// One process-wide setting for every test: the app's files in a fresh folder, and the server stand-in on a
    /// free loopback port with APIRoot pointing at it.
    /// </summary>
    public static class CynenoFixture
    {
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "cyneno-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string ApiRoot;

        static CynenoFixture()
        {
            // The app keeps its files in the documents folder, which .NET finds at $HOME/Documents.
            Directory.CreateDirectory(Path.Combine(DataFolder, "Documents"));
            Environment.SetEnvironmentVariable("HOME", DataFolder);
            ApiRoot = StartServer();
            DFMAuthConstants.APIRoot = ApiRoot;
        }

        /// <summary>Starts a server stand-in and gives its root URL.</summary>
        public static string StartServer(params string[] args)
        {
            var app = CynenoServer.Build(args.Concat(new[] { "--urls", "http://127.0.0.1:0" }).ToArray());
            app.StartAsync().GetAwaiter().GetResult();
            return app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First() + "/";
        }

        public static void Ensure() { }
    }
}
