/*
 * Stand-in for Microsoft.Reporting.WinForms (no registry here serves it): a report parameter
 * with its name and one or more string values.
 */
using System.Collections.Specialized;

namespace Microsoft.Reporting.WinForms
{
	public class ReportParameter
	{
		public ReportParameter(string name, string value) : this(name, new[] { value })
		{
		}

		public ReportParameter(string name, string[] values)
		{
			Name = name;
			Values = new StringCollection();
			Values.AddRange(values);
		}

		public string Name { get; set; }

		public StringCollection Values { get; private set; }
	}
}
