using System.Data;

namespace Zalvodor.Reports
{
    /// <summary>
    /// Typed data set of the recent activity report (RecentActivityReport.rdlc,
    /// RecentActivityReport_Zalvodor.rdlc).
    /// </summary>
    public class ActivityMonitorDataSet : DataSet
    {
        /// <summary>
        /// The chart image of the report (data set "Charts"), BMP bytes.
        /// </summary>
        public class ChartsDataTable : DataTable
        {
            public ChartsDataTable() : base("Charts")
            {
                Columns.Add("ResourcesUsedChart", typeof(byte[]));
            }

            public DataRow AddChartsRow(byte[] resourcesUsedChart)
            {
                return Rows.Add(new object[] { resourcesUsedChart });
            }
        }
    }
}
