namespace DkUserCtrl
{
    /// <summary>
    /// A browser of the engine's drives and folders for a file selection (FileBrowser).
    /// </summary>
    public interface IFileSystemBrowser
    {
    }
}
