/*
 * Defines a DataTable with thirteen byte-array chart columns and a method that adds one row
 * holding all thirteen images. The ColumnNames array fixes the column order, and AddChartsRow must
 * pass its arguments in that same order.
 */
using System.Data;

namespace Zalvodor.Reports
{
    /// <summary>
    /// Typed data set of the dashboard report (DashboardReport.rdlc).
    /// </summary>
    public class DashBoardReportDataSet : DataSet
    {
        /// <summary>
        /// The 24 hour chart images of the report (data set "ChartsDataSet"), BMP bytes.
        /// </summary>
        public class ChartsDataTable : DataTable
        {
            /// <summary>
            /// The constructor adds columns in this order, and AddChartsRow depends on it by
            /// position.
            /// </summary>
            private static readonly string[] ColumnNames =
            {
                "TotalIOElimChart", "ReadIOElimChart", "ReadIOPctChart", "WriteIOElimChart", "WriteIOPctChart",
                "IOTimeSavedChart", "FragsPreventedChart", "IOPSChart", "ThroughputMBPerSecChart", "IORTChart",
                "ReadWritePctChart", "ThroughputTotalGBChart", "DataFromCacheChart"
            };

            public ChartsDataTable() : base("ChartsDataSet")
            {
                // Each name must be distinct, because DataColumnCollection throws on a duplicate
                // column name.
                foreach (string columnName in ColumnNames)
                {
                    Columns.Add(columnName, typeof(byte[]));
                }
            }

            public DataRow AddChartsRow(byte[] totalIOElimChart, byte[] readIOElimChart, byte[] readIOPctChart,
                byte[] writeIOElimChart, byte[] writeIOPctChart, byte[] ioTimeSavedChart, byte[] fragsPreventedChart,
                byte[] iopsChart, byte[] throughputMBPerSecChart, byte[] iortChart, byte[] readWritePctChart,
                byte[] throughputTotalGBChart, byte[] dataFromCacheChart)
            {
                // Rows.Add fills columns by position, so the third argument, readIOPctChart, lands
                // in column 2, ReadIOPctChart. Every column is byte[], so two swapped arguments
                // are stored without any error.
                return Rows.Add(totalIOElimChart, readIOElimChart, readIOPctChart, writeIOElimChart, writeIOPctChart,
                    ioTimeSavedChart, fragsPreventedChart, iopsChart, throughputMBPerSecChart, iortChart,
                    readWritePctChart, throughputTotalGBChart, dataFromCacheChart);
            }
        }
    }
}
