namespace Zalvodor.ViewModels
{
    /// <summary>
    /// Sections of the activity monitor that can be opened directly.
    /// </summary>
    public enum ActivtyMonitorSection
    {
        AvailableResourcesUsedByZalvodor,
        SystemPerformanceImprovement,
        IOAverages,
        IntelliMemory,
    }
}
