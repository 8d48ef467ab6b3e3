// Stand-in for the phone platform: IFileHelper, files in the app's data folder.
using System;
using System.IO;

namespace Cyneno.Host
{
    public class HostFileHelper : IFileHelper
    {
        public string GetLocalFilePath(string filename) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename);
    }
}
