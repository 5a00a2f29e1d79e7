using System.Collections.Generic;
using Zalvodor.Charts;

namespace Zalvodor.Contracts
{
    /// <summary>
    /// A chart user control that takes its data from the caller, on screen or rendered for a report.
    /// </summary>
    public interface IChartControl
    {
        void ProvideChartData(DataSeries data);
        void ProvideChartData(List<DataSeries> data);
    }
}
