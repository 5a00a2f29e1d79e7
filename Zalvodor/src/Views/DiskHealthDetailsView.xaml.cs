/*
 * Drives the ATA and SCSI SMART detail lists of the disk health view from code-behind. On each
 * Loaded it takes the view model from DataContext and subscribes to its update and activation
 * events and to both lists' selection changes. It removes each handler first, so repeated loads
 * never subscribe twice to the same source. Activate shows the list that matches the disk type,
 * with ATA taking precedence, and rebinds it. Each rebind selects the first row when nothing is
 * selected and refreshes the description text below.
 */
using System.Windows;
using System.Windows.Controls;
using Zalvodor.Contracts;
using Zalvodor.Properties;
using Zalvodor.ViewModels;
using DkUserCtrl;
using DkUserCtrl.DataList;

namespace Zalvodor.Views
{
  /// <summary>
  /// Interaction logic for DiskHealthDetailsView.xaml
  /// </summary>
  public partial class DiskHealthDetailsView
  {
    private DiskHealthDetailsViewModel _viewModel;

    public DiskHealthDetailsView()
    {
      InitializeComponent();
      Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
    {
      _viewModel = (DiskHealthDetailsViewModel)DataContext;
      _viewModel.ScsiUpdate -= ViewModelOnScsiUpdate;
      _viewModel.ScsiUpdate += ViewModelOnScsiUpdate;
      _viewModel.AtaUpdate -= ViewModelOnAtaUpdate;
      _viewModel.AtaUpdate += ViewModelOnAtaUpdate;
      AtaSmartDetailsList.SelectionChanged -= AtaSmartDetailsListOnSelectionChanged;
      AtaSmartDetailsList.SelectionChanged += AtaSmartDetailsListOnSelectionChanged;
      SCSIDetailsList.SelectionChanged -= ScsiSmartDetailsListOnSelectionChanged;
      SCSIDetailsList.SelectionChanged += ScsiSmartDetailsListOnSelectionChanged;
      // Called once directly so the visibility matches the view model on load, before any
      // Activated event fires.
      Activate();
      _viewModel.Activated -= Activate;
      _viewModel.Activated += Activate;
    }

    private void AtaSmartDetailsListOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
    {
      // A selection change that only removes items, such as a cleared selection, leaves the
      // current description unchanged.
      if (selectionChangedEventArgs.AddedItems.Count == 0)
        return;

      // ATA text is read back from the view model, so the selected row is stored there before the
      // text refresh.
      _viewModel.SelectedSmartDetails = (ViewModels.SMARTDetails)selectionChangedEventArgs.AddedItems[0];
      UpdateSmartDescriptionText();
    }

    private void ScsiSmartDetailsListOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
    {
      if (selectionChangedEventArgs.AddedItems.Count == 0)
        return;

      UpdateSmartDescriptionText();
    }

    private void Activate()
    {
      SCSIDetailsList.Visibility = _viewModel.ShowSCSISmartDetails ? Visibility.Visible : Visibility.Collapsed;
      AtaSmartDetailsList.Visibility = _viewModel.ShowATASmartDetails ? Visibility.Visible : Visibility.Collapsed;
      SmartDetailsDescriptionSection.Visibility = _viewModel.ShowATASmartDetails || _viewModel.ShowSCSISmartDetails ? Visibility.Visible : Visibility.Collapsed;

      // Without SMART details only visibility changes; neither list is rebound.
      if (!_viewModel.HasSmartDetails)
        return;

      if (_viewModel.ShowATASmartDetails)
      {
        ViewModelOnAtaUpdate();
      }
      else if (_viewModel.ShowSCSISmartDetails)
      {
        ViewModelOnScsiUpdate();
      }
    }

    private void ViewModelOnAtaUpdate()
    {
      AtaSmartDetailsList.ItemsSource = _viewModel.SMARTDetails; 
      
      // Setting the index here raises SelectionChanged, which stores the row and refreshes the
      // text before the refresh call below repeats it.
      if (_viewModel.SMARTDetails != null && _viewModel.SMARTDetails.Count > 0 && AtaSmartDetailsList.SelectedIndex == -1)
        AtaSmartDetailsList.SelectedIndex = 0;

      UpdateSmartDescriptionText();
    }

    private void UpdateSmartDescriptionText()
    {
      if (_viewModel.ShowATASmartDetails)
      {
        SelectedSmartDetailsMessageText.Text = _viewModel.SelectedSMARTDetailsMessage;
      }
      else if (_viewModel.ShowSCSISmartDetails)
      {
        var scsiDetail = (SCSIDetail)SCSIDetailsList.SelectedItem;
        // SCSI text comes straight from the selected row and falls back to the no-data sentence
        // when no row is selected.
        SelectedSmartDetailsMessageText.Text = scsiDetail != null ? scsiDetail.Description : Properties.Resources.Common_NoDataAvailable_Sentence;
      }
    }

    private void ViewModelOnScsiUpdate()
    {
      SCSIDetailsList.ItemsSource = _viewModel.ScsiDetails;
      SCSIDetailsList.DataContext = _viewModel.ScsiDetails;

      if (_viewModel.ScsiDetails != null && _viewModel.ScsiDetails.Count > 0 && SCSIDetailsList.SelectedIndex == -1)
        SCSIDetailsList.SelectedIndex = 0;

      UpdateSmartDescriptionText();
    }
  }
}
