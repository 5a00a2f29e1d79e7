namespace Zalvodor.ViewModels
{
    /// <summary>
    /// Longer report periods (see TimeframeHelper.AsDays).
    /// </summary>
    public enum TimeframeEnum2
    {
        Previous7Days,
        Previous30Days,
        Previous8Weeks,
        Previous16Weeks,
        Previous6Months,
    }
}
