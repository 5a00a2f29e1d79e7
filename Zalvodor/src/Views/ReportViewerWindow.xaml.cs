/*
 * Window hosting the WinForms report viewer. A report is named by its ReportName and read from
 * the embedded definition Zalvodor.Reports.{name}.rdlc. LoadReport puts the report, its data
 * sources and parameters into the hosted viewer, titled with the save name, for showing and
 * printing. SaveReport renders the same report as PDF into a file through a LocalReport of its
 * own, so saving needs the window neither shown nor laid out. Screens that print nothing hand
 * over null data sources and parameters, which add nothing.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Microsoft.Reporting.WinForms;

namespace Zalvodor.Views
{
	/// <summary>
	/// Interaction logic for ReportViewerWindow.xaml
	/// </summary>
	public partial class ReportViewerWindow : Window
	{
		private const string REPORT_RESOURCE_FORMAT = "Zalvodor.Reports.{0}.rdlc";
		private const string SAVE_FORMAT = "PDF";

		public ReportViewerWindow()
		{
			InitializeComponent();
		}

		public void LoadReport(string reportName, IEnumerable<ReportDataSource> dataSources, IEnumerable<ReportParameter> parameters, string saveName)
		{
			Title = saveName;
			reportViewer.LocalReport.DisplayName = saveName;
			FillReport(reportViewer.LocalReport, reportName, dataSources, parameters);
			reportViewer.RefreshReport();
		}

		public void SaveReport(string reportName, IEnumerable<ReportDataSource> dataSources, IEnumerable<ReportParameter> parameters, string fileName)
		{
			var report = new LocalReport();
			FillReport(report, reportName, dataSources, parameters);
			File.WriteAllBytes(fileName, report.Render(SAVE_FORMAT));
		}

		private static void FillReport(LocalReport report, string reportName, IEnumerable<ReportDataSource> dataSources, IEnumerable<ReportParameter> parameters)
		{
			report.ReportEmbeddedResource = string.Format(REPORT_RESOURCE_FORMAT, reportName);

			if (dataSources != null)
			{
				foreach (ReportDataSource dataSource in dataSources)
				{
					report.DataSources.Add(dataSource);
				}
			}

			if (parameters != null)
			{
				report.SetParameters(parameters);
			}
		}
	}
}
