/*
 * Forwards the benefit analyzer view's button events to the matching methods of its view model,
 * which the view reads from DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Utils;
using DkUserCtrl;

namespace Zalvodor.Views
{
  /// <summary>
  /// Interaction logic for BenefitAnalyzerView.xaml
  /// </summary>
  public partial class BenefitAnalyzerView
  {
    /// <summary>
    /// The cast runs on every access and throws InvalidCastException if DataContext holds another
    /// type; a null DataContext makes each forwarding call throw NullReferenceException.
    /// </summary>
    public ViewModels.BenefitAnalyzerViewModel ViewModel { get { return (ViewModels.BenefitAnalyzerViewModel)DataContext; } }

    public BenefitAnalyzerView()
    {
      InitializeComponent();
      Loaded += OnLoaded;
    }

    protected void ShowHome(object sender, EventArgs e)
    {
      ViewModel.ShowHome();
    }

    protected void StartAnalysis(object sender, EventArgs e)
    {
      ViewModel.StartAnalysis();
    }

    protected void CancelAnalysis(object sender, EventArgs e)
    {
      ViewModel.CancelAnalysis();
    }

    protected void PauseVlocity(object sender, EventArgs e)
    {
      ViewModel.PauseVlocity();
    }

    protected void SkipAnalysis(object sender, EventArgs e)
    {
      ViewModel.SkipAnalysis();
    }

    private void OnLoaded(object thisSender, RoutedEventArgs routedEventArgs)
    {
    }

    private void ProfileClick(object sender, RoutedEventArgs e)
    {
    }
  }
}
