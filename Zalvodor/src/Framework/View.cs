/*
 * Attached Model property that turns a view model into displayed content. When it is set on a
 * ContentControl, it locates the matching view, binds the view to the model and places it in the
 * control's Content. Clearing the property or setting it to the same value does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zalvodor.Framework
{
    public static class View
    {
        public static DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(@"Model", typeof(object), typeof(View), new PropertyMetadata(ModelChanged));

        public static void SetModel(DependencyObject d, object value)
        {
            d.SetValue(ModelProperty, value);
        }

        public static object GetModel(DependencyObject d)
        {
            return d.GetValue(ModelProperty);
        }

        public static void ModelChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null || args.NewValue == args.OldValue) return;

            // Non-dialog views are cached per type, so setting a model of a type already shown
            // reuses that view instance.
            var view = ViewLocator.Locate(args.NewValue);
            ViewModelBinder.Bind(args.NewValue, view);
            ((ContentControl)sender).Content = view;
        }
    }
}
