namespace Cyneno
{
    /// <summary>
    /// Platform service (DependencyService): where local files live.
    /// </summary>
    public interface IFileHelper
    {
        string GetLocalFilePath(string filename);
    }
}
