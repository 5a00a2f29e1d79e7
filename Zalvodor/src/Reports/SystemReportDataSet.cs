using System.Data;

namespace Zalvodor.Reports
{
    /// <summary>
    /// Typed data set of the 7-day system report (SystemReport.rdlc, SystemReport_Zalvodor.rdlc).
    /// </summary>
    public class SystemReportDataSet : DataSet
    {
        /// <summary>
        /// The chart images of the report (data set "Charts"), BMP bytes.
        /// </summary>
        public class ChartsDataTable : DataTable
        {
            public ChartsDataTable() : base("Charts")
            {
                Columns.Add("SystemReadActivityChart", typeof(byte[]));
                Columns.Add("WorkloadCapacityChart", typeof(byte[]));
            }

            public DataRow AddChartsRow(byte[] systemReadActivityChart, byte[] workloadCapacityChart)
            {
                return Rows.Add(systemReadActivityChart, workloadCapacityChart);
            }
        }
    }
}
