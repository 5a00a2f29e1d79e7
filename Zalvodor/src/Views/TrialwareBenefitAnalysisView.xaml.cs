/*
 * Code-behind of the trial benefit analysis screen: its two button handlers pass clicks to the
 * TrialwareBenefitAnalysisViewModel in DataContext, either cancelling the analysis or asking that
 * view model's shell for the home page.
 */
using System.Windows;
using Zalvodor.ViewModels;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for TrialwareBenefitAnalysisView.xaml
    /// </summary>
    public partial class TrialwareBenefitAnalysisView
    {
        public TrialwareBenefitAnalysisView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast runs again on each use, so both handlers need DataContext to be this view model
        /// type.
        /// </summary>
        private TrialwareBenefitAnalysisViewModel ViewModel { get { return (TrialwareBenefitAnalysisViewModel)DataContext; } }

        private void CancelAnalysis(object sender, RoutedEventArgs e)
        {
            ViewModel.CancelAnalysis();
        }

        private void GoHome(object sender, RoutedEventArgs e)
        {
            ViewModel.Shell.ShowHomePage();
        }
    }
}
