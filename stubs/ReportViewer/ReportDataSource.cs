/*
 * Stand-in for Microsoft.Reporting.WinForms (no registry here serves it): a named data source
 * handed to a LocalReport. Value is a DataTable or an IEnumerable of objects.
 */
namespace Microsoft.Reporting.WinForms
{
	public class ReportDataSource
	{
		public ReportDataSource(string name, object dataSourceValue)
		{
			Name = name;
			Value = dataSourceValue;
		}

		public string Name { get; set; }

		public object Value { get; set; }
	}
}
