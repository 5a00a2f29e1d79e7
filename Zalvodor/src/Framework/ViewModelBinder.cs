/*
 * Binds a view to its view model: the view's DataContext becomes the model, and every named
 * button or menu item whose name is a public parameterless method of the model gets a
 * ReflectiveCommand for that method, guarded by the model's bool property "Can" + name when there
 * is one. Named elements inside a nested ContentControl that shows another model (View.Model) are
 * left to that model's own binding.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Zalvodor.Framework
{
    public static class ViewModelBinder
    {
        public static void Bind(object viewModel, DependencyObject view)
        {
            var element = view as FrameworkElement;
            if (element == null) return;

            element.DataContext = viewModel;
            BindCommands(viewModel, element);
        }

        static void BindCommands(object viewModel, DependencyObject parent)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                var element = child as FrameworkElement;
                if (element == null) continue;

                if (!string.IsNullOrEmpty(element.Name) && (element is ButtonBase || element is MenuItem))
                {
                    MethodInfo method = viewModel.GetType().GetMethod(element.Name, BindingFlags.Public | BindingFlags.Instance, null, new System.Type[0], null);
                    if (method != null)
                    {
                        PropertyInfo guard = viewModel.GetType().GetProperty("Can" + element.Name, BindingFlags.Public | BindingFlags.Instance);
                        if (guard != null && guard.PropertyType != typeof(bool)) guard = null;
                        var command = new ReflectiveCommand(viewModel, method, guard);
                        if (element is ButtonBase)
                            ((ButtonBase)element).Command = command;
                        else
                            ((MenuItem)element).Command = command;
                    }
                }

                if (element.ReadLocalValue(View.ModelProperty) != DependencyProperty.UnsetValue) continue;
                BindCommands(viewModel, element);
            }
        }
    }
}
