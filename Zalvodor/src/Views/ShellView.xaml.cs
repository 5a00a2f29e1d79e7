/*
 * The console's main window. Its menus and buttons reach ShellViewModel's methods by name
 * (ViewModelBinder); the shell raises Navigated after each move, and the back/forward buttons read
 * their enabled state again then.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Zalvodor.ViewModels;

namespace Zalvodor.Views
{
    public partial class ShellView : Window
    {
        public ShellView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldShell = e.OldValue as ShellViewModel;
            if (oldShell != null)
                oldShell.Navigated -= OnNavigated;

            var shell = e.NewValue as ShellViewModel;
            if (shell != null)
                shell.Navigated += OnNavigated;
        }

        private void OnNavigated()
        {
            UpdateTarget(NavigateBack, IsEnabledProperty);
            UpdateTarget(NavigateForward, IsEnabledProperty);
        }

        private static void UpdateTarget(DependencyObject target, DependencyProperty property)
        {
            BindingExpression binding = BindingOperations.GetBindingExpression(target, property);
            if (binding != null)
                binding.UpdateTarget();
        }
    }
}
