/*
 * Stand-in for Microsoft.Reporting.WinForms (no registry here serves it): the data sources of a
 * LocalReport.
 */
using System.Collections.ObjectModel;

namespace Microsoft.Reporting.WinForms
{
	public class ReportDataSourceCollection : Collection<ReportDataSource>
	{
	}
}
