/*
 * Describes the average I/O figures of a time frame, each given as a value and as display text,
 * with its unit or improvement percentage where one is shown; Update refreshes them.
 */
namespace Zalvodor.ViewModels
{
    /// <summary>
    /// Average I/O statistics of a time frame, as the stats views show them.
    /// </summary>
    public interface IAverageIOStats
    {
        string Description { get; }
        /// <summary>
        /// Improvements are whole numbers, unlike the measured average I/O time.
        /// </summary>
        int AverageIOTimeImprovement { get; }
        string AverageIOTimeImprovementText { get; }
        string AverageIOTimeImprovementPercentText { get; }
        int AverageIOThroughputImprovement { get; }
        string AverageIOThroughputImprovementText { get; }
        string AverageIOThroughputImprovementPercentText { get; }
        double AverageIOTime { get; }
        string AverageIOTimeText { get; }
        string AverageIOTimeUnit { get; }
        long AverageIOThroughput { get; }
        string AverageIOThroughputText { get; }
        string AverageIOThroughputUnit { get; }
        long AverageIOPerSecond { get; }
        string AverageIOPerSecondText { get; }
        string AverageIOPerSecondImprovementText { get; }
        void Update();
    }
}
