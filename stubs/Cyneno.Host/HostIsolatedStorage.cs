// Stand-in for the phone platform: the app's isolated storage (Xamarin.Forms' image cache), a folder under HOME.
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Cyneno.Host
{
    public class HostIsolatedStorage : IIsolatedStorageFile
    {
        /// <summary>
        /// Every path lands under HOME/.isolated, or under the temp folder when HOME is unset,
        /// rather than in a per-app sandbox.
        /// </summary>
        private static string Full(string path) =>
            Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? Path.GetTempPath(), ".isolated", path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) =>
            Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
