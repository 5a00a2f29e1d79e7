/*
 * Lets the user build a list of files and folders, either by picking a node in a browse tree or by
 * typing a path. Every list change is done by the FileSelectionViewModel taken from the
 * DataContext at load. Three string dependency properties set the caption and button labels. Each
 * property's change callback pushes the text into the matching named element, and the add text
 * goes to both add buttons.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Zalvodor.ViewModels;

namespace Zalvodor.UserControls
{
	/// <summary>
	/// Interaction logic for MultiFilePickerUserControl.xaml
	/// </summary>
	public partial class MultiFilePickerUserControl : UserControl
	{
		private FileSelectionViewModel _viewModel;

		public string SelectedCaptionText
		{
			get { return (string)GetValue(SelectedCaptionTextProperty); }
			set { SetValue(SelectedCaptionTextProperty, value); }
		}
		/// <summary>
		/// Callbacks run only when the value changes, so an unset property leaves the label text
		/// from the markup in place.
		/// </summary>
		public static readonly DependencyProperty SelectedCaptionTextProperty =
			DependencyProperty.Register("SelectedCaptionText",
				typeof(string), // property type
				typeof(MultiFilePickerUserControl), // owner type
				new FrameworkPropertyMetadata(OnSelectedCaptionTextChanged));

		public string AddButtonText
		{
			get { return (string)GetValue(AddButtonTextProperty); }
			set { SetValue(AddButtonTextProperty, value); }
		}
		public static readonly DependencyProperty AddButtonTextProperty =
			DependencyProperty.Register("AddButtonText",
				typeof(string), // property type
				typeof(MultiFilePickerUserControl), // owner type
				new FrameworkPropertyMetadata(OnAddButtonTextChanged));

		public string RemoveButtonText
		{
			get { return (string)GetValue(RemoveButtonTextProperty); }
			set { SetValue(RemoveButtonTextProperty, value); }
		}
		public static readonly DependencyProperty RemoveButtonTextProperty =
			DependencyProperty.Register("RemoveButtonText",
				typeof(string), // property type
				typeof(MultiFilePickerUserControl), // owner type
				new FrameworkPropertyMetadata(OnRemoveButtonTextChanged));
	
		public MultiFilePickerUserControl()
		{
			InitializeComponent();
			this.Loaded += MultiFilePickerUserControl_Loaded;
		}

		void MultiFilePickerUserControl_Loaded(object sender, RoutedEventArgs e)
		{
			_viewModel = (FileSelectionViewModel) DataContext;
		}

		private static void OnUsageTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
		}

		private static void OnSelectedCaptionTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as MultiFilePickerUserControl).selectedCaptionLabel.Text = e.NewValue as string;
		}
		private static void OnAddButtonTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as MultiFilePickerUserControl).browseAddButton.Content = e.NewValue as string;
			(sender as MultiFilePickerUserControl).manualAddButton.Content = e.NewValue as string;
		}
		private static void OnRemoveButtonTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as MultiFilePickerUserControl).removeButton.Content = e.NewValue as string;
		}

		private void BrowseAddButton_Click(object sender, RoutedEventArgs e)
		{
			// With nothing selected, nothing is added. A selected item that is not a
			// FileBrowserNodeViewModel is passed on as null.
			if (treeView.SelectedItem != null)
				_viewModel.AddFileSelection(treeView.SelectedItem as FileBrowserNodeViewModel);
		}

		private void ManualAddButton_Click(object sender, RoutedEventArgs e)
		{
			// Surrounding whitespace is trimmed before the path reaches the view model; the view
			// model decides what to do with an empty string.
			_viewModel.AddManualFileSelection(pathText.Text.Trim());
		}

		private void RemoveButton_Click(object sender, RoutedEventArgs e)
		{
			// Copies the selection first, so the list passed to the view model stays the same
			// while removals change the ListBox selection.
			_viewModel.RemoveFileSelections(new ArrayList(selectedItemsListBox.SelectedItems));
		}

	}
}
