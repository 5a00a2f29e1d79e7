/*
 * Stand-in for Microsoft.Reporting.WinForms (no registry here serves it; a report renderer is
 * not rebuilt). A LocalReport reads its report definition (.rdlc) from an embedded resource of
 * the assembly that named it, checks the parameters and data sources it was given against the
 * definition as the real processor does, and renders, whatever the format asked for, plain UTF-8
 * text: the report's name, each parameter with its values and each data source with its rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
	public class LocalReport
	{
		private readonly List<ReportParameter> _parameters = new List<ReportParameter>();
		private string _reportEmbeddedResource;
		private Assembly _resourceAssembly;
		private string _displayName;

		public LocalReport()
		{
			DataSources = new ReportDataSourceCollection();
		}

		/// <summary>
		/// Name of the embedded resource holding the report definition, looked up in the assembly
		/// whose code sets it.
		/// </summary>
		public string ReportEmbeddedResource
		{
			get { return _reportEmbeddedResource; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_reportEmbeddedResource = value;
				_resourceAssembly = Assembly.GetCallingAssembly();
			}
		}

		/// <summary>
		/// The report's name; by default the definition's resource name without its extension.
		/// </summary>
		public string DisplayName
		{
			get
			{
				if (!string.IsNullOrEmpty(_displayName) || _reportEmbeddedResource == null)
					return _displayName;
				string name = Path.GetFileNameWithoutExtension(_reportEmbeddedResource);
				return name.Substring(name.LastIndexOf('.') + 1);
			}
			set { _displayName = value; }
		}

		public ReportDataSourceCollection DataSources { get; private set; }

		/// <summary>
		/// Sets parameter values; a parameter set again keeps only its last values.
		/// </summary>
		public void SetParameters(IEnumerable<ReportParameter> parameters)
		{
			foreach (ReportParameter parameter in parameters)
			{
				_parameters.RemoveAll(p => p.Name == parameter.Name);
				_parameters.Add(parameter);
			}
		}

		/// <summary>
		/// Renders the report as plain text (the format is not used by the stand-in).
		/// </summary>
		public byte[] Render(string format)
		{
			XDocument definition = LoadDefinition();
			var declaredParameters = definition.Descendants().Where(e => e.Name.LocalName == "ReportParameter").ToList();
			var declaredDataSets = definition.Descendants().Where(e => e.Name.LocalName == "DataSet")
				.Select(e => (string)e.Attribute("Name")).ToList();

			foreach (ReportParameter parameter in _parameters)
			{
				if (declaredParameters.All(p => (string)p.Attribute("Name") != parameter.Name))
					throw new InvalidOperationException(string.Format("An attempt was made to set a report parameter '{0}' that is not defined in this report.", parameter.Name));
			}

			var text = new StringBuilder();
			text.AppendLine("Report: " + DisplayName);
			text.AppendLine("Parameters:");
			foreach (XElement declared in declaredParameters)
			{
				string name = (string)declared.Attribute("Name");
				ReportParameter parameter = _parameters.FirstOrDefault(p => p.Name == name);
				bool hasDefault = declared.Elements().Any(e => e.Name.LocalName == "DefaultValue");
				if (parameter == null && !hasDefault)
					throw new InvalidOperationException(string.Format("The '{0}' parameter is missing a value", name));
				string values = parameter == null ? string.Empty : string.Join(", ", parameter.Values.Cast<string>());
				text.AppendLine("  " + name + " = " + values);
			}

			foreach (string dataSetName in declaredDataSets)
			{
				ReportDataSource source = DataSources.FirstOrDefault(d => d.Name == dataSetName);
				if (source == null)
					throw new InvalidOperationException(string.Format("A data source instance has not been supplied for the data source '{0}'.", dataSetName));
				List<string> rows = RowsOf(source.Value);
				text.AppendLine(string.Format("Data source: {0} ({1} rows)", dataSetName, rows.Count));
				foreach (string row in rows)
					text.AppendLine("  " + row);
			}

			return Encoding.UTF8.GetBytes(text.ToString());
		}

		private XDocument LoadDefinition()
		{
			Stream stream = _reportEmbeddedResource == null ? null : _resourceAssembly.GetManifestResourceStream(_reportEmbeddedResource);
			if (stream == null)
				throw new InvalidOperationException(string.Format("The report definition for report '{0}' has not been specified", _reportEmbeddedResource));
			using (stream)
			{
				return XDocument.Load(stream);
			}
		}

		private static List<string> RowsOf(object value)
		{
			var rows = new List<string>();
			var table = value as DataTable;
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
					rows.Add(string.Join("; ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName + " = " + Text(row[c]))));
			}
			else if (value is IEnumerable)
			{
				foreach (object item in (IEnumerable)value)
				{
					PropertyInfo[] properties = item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
					rows.Add(item is string || properties.Length == 0
						? Text(item)
						: string.Join("; ", properties.Where(p => p.GetIndexParameters().Length == 0).Select(p => p.Name + " = " + Text(p.GetValue(item, null)))));
				}
			}
			return rows;
		}

		private static string Text(object value)
		{
			var bytes = value as byte[];
			if (bytes != null)
				return "<" + bytes.Length + " bytes>";
			return value == null || value is DBNull ? string.Empty : Convert.ToString(value);
		}
	}
}
