using System.Collections.Generic;
using System.Data;
using Microsoft.Reporting.WinForms;

namespace Zalvodor.Utils
{
    /// <summary>
    /// Builds the parameter and data source lists a screen hands to the report viewer (IPrintInfo).
    /// </summary>
    public static class ReportExtensions
    {
        /// <summary>
        /// Adds a report parameter with a single value.
        /// </summary>
        public static void AddParameter(this List<ReportParameter> parameters, string name, string value)
        {
            parameters.Add(new ReportParameter(name, value));
        }

        /// <summary>
        /// Adds a table as the data source of the report's data set with the given name.
        /// </summary>
        public static void AddDataSource(this List<ReportDataSource> dataSources, string name, DataTable table)
        {
            dataSources.Add(new ReportDataSource(name, table));
        }
    }
}
