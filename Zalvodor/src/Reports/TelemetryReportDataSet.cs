/*
 * Defines the data tables of the system monitoring report. Five tables share one three-column
 * string layout through an abstract base, and a separate table holds two chart images as byte
 * arrays. Each derived table only sets its table name in the constructor and exposes a typed add
 * method that forwards to the base's protected AddProcessStatRow, so the column layout is defined
 * in one place. A row holds a name, its measurement as formatted text, and a description.
 */
using System.Data;

namespace Zalvodor.Reports
{
    /// <summary>
    /// Typed data set of the system monitoring report (TelemetryReport.rdlc).
    /// </summary>
    public class TelemetryReportDataSet : DataSet
    {
        /// <summary>
        /// A table of processes or file types: name, measurement as shown, description.
        /// </summary>
        public abstract class ProcessStatDataTable : DataTable
        {
            /// <summary>
            /// The derived class supplies the table name. The columns are added here so every
            /// derived table gets the same three columns in the same order.
            /// </summary>
            protected ProcessStatDataTable(string tableName) : base(tableName)
            {
                Columns.Add("ProcessName", typeof(string));
                Columns.Add("MeasurementText", typeof(string));
                Columns.Add("Description", typeof(string));
            }

            protected DataRow AddProcessStatRow(string processName, string measurementText, string description)
            {
                // Values go in by position, matching the column order above. All three are
                // strings, so swapped arguments are not caught.
                return Rows.Add(processName, measurementText, description);
            }
        }

        /// <summary>
        /// The table name comes from the base constructor call, and the add method below only gives
        /// AddProcessStatRow a table-specific name.
        /// </summary>
        public class ProcessesWithHighestAverageCPUUtilizationDataTable : ProcessStatDataTable
        {
            public ProcessesWithHighestAverageCPUUtilizationDataTable() : base("ProcessesWithHighestAverageCPUUtilization")
            {
            }

            public DataRow AddProcessesWithHighestAverageCPUUtilizationRow(string processName, string measurementText, string description)
            {
                return AddProcessStatRow(processName, measurementText, description);
            }
        }

        public class ProcessesWithHighestCumulativeIOUtilizationDataTable : ProcessStatDataTable
        {
            public ProcessesWithHighestCumulativeIOUtilizationDataTable() : base("ProcessesWithHighestCumulativeIOUtilization")
            {
            }

            public DataRow AddProcessesWithHighestCumulativeIOUtilizationRow(string processName, string measurementText, string description)
            {
                return AddProcessStatRow(processName, measurementText, description);
            }
        }

        public class SplitIODataTable : ProcessStatDataTable
        {
            public SplitIODataTable() : base("SplitIO")
            {
            }

            public DataRow AddSplitIORow(string processName, string measurementText, string description)
            {
                return AddProcessStatRow(processName, measurementText, description);
            }
        }

        /// <summary>
        /// The file type tables reuse the ProcessName column, and their add methods take the file
        /// type's name in the processName slot.
        /// </summary>
        public class FileTypeIOUtilizationDataTable : ProcessStatDataTable
        {
            public FileTypeIOUtilizationDataTable() : base("FileTypeIOUtilization")
            {
            }

            public DataRow AddFileTypeIOUtilizationRow(string processName, string measurementText, string description)
            {
                return AddProcessStatRow(processName, measurementText, description);
            }
        }

        public class FileTypeSplitIODataTable : ProcessStatDataTable
        {
            public FileTypeSplitIODataTable() : base("FileTypeSplitIO")
            {
            }

            public DataRow AddFileTypeSplitIORow(string processName, string measurementText, string description)
            {
                return AddProcessStatRow(processName, measurementText, description);
            }
        }

        /// <summary>
        /// The chart images of the report (data set "Charts"), BMP bytes.
        /// </summary>
        public class ChartsDataTable : DataTable
        {
            /// <summary>
            /// The constructor adds two byte-array columns, and AddChartsRow passes cpuUsageChart
            /// first and ioActivityChart second, in the order they are added here.
            /// </summary>
            public ChartsDataTable() : base("Charts")
            {
                Columns.Add("CpuUsageChart", typeof(byte[]));
                Columns.Add("IoActivityChart", typeof(byte[]));
            }

            public DataRow AddChartsRow(byte[] cpuUsageChart, byte[] ioActivityChart)
            {
                return Rows.Add(cpuUsageChart, ioActivityChart);
            }
        }
    }
}
