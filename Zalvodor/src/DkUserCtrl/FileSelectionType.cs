namespace DkUserCtrl
{
    /// <summary>
    /// What a file selection is used for.
    /// </summary>
    public enum FileSelectionType
    {
        Exclude,
    }
}
