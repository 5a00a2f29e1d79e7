namespace Zalvodor.ViewModels
{
    /// <summary>
    /// IntelliMemory cache statistics of a time frame, as the stats views show them.
    /// </summary>
    public interface IIntelliMemoryStats
    {
        string IntelliMemoryCachingText { get; }
        string IOReadsFromCacheText { get; }
        string IOReadsFromCachePercentText { get; }
        string IOReadsFromDriveText { get; }
        string IOReadsFromDrivePercentText { get; }
        string TotalIOReadsText { get; }
        void Update();
    }
}
