/*
 * Keeps the selected volume's display current during manual operations and toggles pause and
 * resume. The view follows its DataContext and hooks the ManualOperationsViewModel's UpdateView,
 * ProgressUpdate and Finished events to one handler. That handler has SelectedVolume raise change
 * notices for all its properties, so every binding on it reads again. The PauseResume click
 * handler picks its action from the volume's IsPaused state.
 */
using System.Windows;
using Zalvodor.ViewModels;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for ManualOperationsView.xaml
    /// </summary>
    public partial class ManualOperationsView
    {
        public ManualOperationsView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private ManualOperationsViewModel ViewModel { get { return (ManualOperationsViewModel)DataContext; } }

        // The view model is not bound for progress: it tells the view through its events.
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // All three events come off the old model, so a replaced model no longer refreshes
            // this view.
            var oldViewModel = args.OldValue as ManualOperationsViewModel;
            if (oldViewModel != null)
            {
                oldViewModel.UpdateView -= UpdateSelectedVolume;
                oldViewModel.ProgressUpdate -= UpdateSelectedVolume;
                oldViewModel.Finished -= UpdateSelectedVolume;
            }

            var viewModel = args.NewValue as ManualOperationsViewModel;
            if (viewModel != null)
            {
                viewModel.UpdateView += UpdateSelectedVolume;
                viewModel.ProgressUpdate += UpdateSelectedVolume;
                viewModel.Finished += UpdateSelectedVolume;
            }
        }

        private void UpdateSelectedVolume()
        {
            // With no volume selected there is nothing to refresh.
            if (ViewModel.SelectedVolume != null)
                ViewModel.SelectedVolume.NotifyAllPropertiesChange();
        }

        private void PauseResume(object sender, RoutedEventArgs e)
        {
            // SelectedVolume is read without a null check, so this click needs a selected volume.
            if (ViewModel.SelectedVolume.IsPaused)
            {
                // Resuming goes through the volume and is followed by Refresh on the model, while
                // pausing is handed to the model's Pause.
                ViewModel.SelectedVolume.Resume();
                ViewModel.Refresh();
            }
            else
            {
                ViewModel.Pause();
            }
        }
    }
}
