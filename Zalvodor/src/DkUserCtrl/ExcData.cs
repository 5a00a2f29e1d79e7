namespace DkUserCtrl
{
    /// <summary>
    /// A file or folder excluded from the engine's processing.
    /// </summary>
    public class ExcData
    {
        public string Name { get; set; }
        public bool IsDirectory { get; set; }
    }
}
