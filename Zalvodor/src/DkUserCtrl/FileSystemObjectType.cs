namespace DkUserCtrl
{
    /// <summary>
    /// Kind of a node of the file browser and of a file selection.
    /// </summary>
    public enum FileSystemObjectType
    {
        Drive,
        Folder,
        File,
    }
}
