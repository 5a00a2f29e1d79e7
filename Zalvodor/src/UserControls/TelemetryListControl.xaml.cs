/*
 * Fills the resource-usage list with three header captions and rows of per-process statistics.
 * Each caption change is followed by an auto-width pass so the columns fit their new text. Rows
 * are swapped by replacing the ItemsSource. The third, description column can be removed for views
 * that do not need it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Zalvodor.CustomControls;
using Zalvodor.ViewModels;

namespace Zalvodor.UserControls
{
	/// <summary>
	/// Interaction logic for TelemetryListControl.xaml
	/// </summary>
	public partial class TelemetryListControl
	{
		public TelemetryListControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Needs at least three entries; fewer throws an IndexOutOfRangeException, and extra
		/// entries are ignored.
		/// </summary>
		public void SetHeaders(string[] headers)
		{
			Header1.Header = headers[0];
			Header2.Header = headers[1];
			Header3.Header = headers[2];
			ResizeGridViewColumn(Header1);
			ResizeGridViewColumn(Header2);
			ResizeGridViewColumn(Header3);
		}

		public void BindData(List<TelemetryReportViewModel.ProcessStat> data)
		{
			// Clearing first makes the ListView rebuild even when the same list instance is passed
			// again.
			TelemetryList.ItemsSource = null;
			TelemetryList.ItemsSource = data;
		}

		/// <summary>
		/// A GridView column with NaN (auto) width does not re-measure by itself. Pinning the
		/// current width and then going back to NaN makes it fit the new content.
		/// </summary>
		private void ResizeGridViewColumn(GridViewColumn column)
		{
			if(double.IsNaN(column.Width))
				column.Width = column.ActualWidth;

			column.Width = double.NaN;
		}

		public void RemoveDescriptionColumn()
		{
			TelemetryGridView.Columns.Remove(Header3);
		}
	}
}
