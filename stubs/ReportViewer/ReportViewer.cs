/*
 * Stand-in for the Microsoft.Reporting.WinForms report viewer (no registry here serves it; a
 * report renderer is not rebuilt). The control holds a LocalReport and, on RefreshReport, shows
 * the report rendered as plain text (see LocalReport) in a read-only text box, or the error that
 * stopped the rendering.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
	public class ReportViewer : Control
	{
		private readonly TextBox _output = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill };

		public ReportViewer()
		{
			LocalReport = new LocalReport();
			Controls.Add(_output);
		}

		public LocalReport LocalReport { get; private set; }

		public void RefreshReport()
		{
			try
			{
				_output.Text = Encoding.UTF8.GetString(LocalReport.Render("PDF"));
			}
			catch (Exception ex)
			{
				_output.Text = ex.Message;
			}
		}
	}
}
