namespace DkUserCtrl.DataInterface
{
    /// <summary>
    /// State of the engine's benefit analysis.
    /// </summary>
    public enum BenefitAnalyzerState
    {
        Idle,
        InProgress,
        Paused,
        Complete,
        CanceledBenefitAnalysis,
    }
}
