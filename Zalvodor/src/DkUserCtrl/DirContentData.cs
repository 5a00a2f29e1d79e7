namespace DkUserCtrl
{
    /// <summary>
    /// An entry of a folder listing the engine sent for the file browser.
    /// </summary>
    public class DirContentData
    {
        public string Name;
        public bool bDir;
    }
}
