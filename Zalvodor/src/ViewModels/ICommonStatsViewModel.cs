namespace Zalvodor.ViewModels
{
    /// <summary>
    /// The statistics the activity monitor and the system report both show.
    /// </summary>
    public interface ICommonStatsViewModel
    {
        DefragmentationStats DefragmentationStats { get; }
        IAverageIOStats AverageIOStats { get; }
        IIntelliMemoryStats IntelliMemoryStats { get; }
    }
}
