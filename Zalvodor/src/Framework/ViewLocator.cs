/*
 * Finds or creates the view for a view model by naming convention, and tracks when screen views
 * have loaded. Non-dialog views that are not windows are cached per type and reused. When a
 * Control view that belongs to a screen loads, the screen is queued, and a 100 ms timer marks one
 * queued screen as loaded on each tick.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;

namespace Zalvodor.Framework
{
    public static class ViewLocator
    {
        static readonly Dictionary<Type, UIElement> _views = new Dictionary<Type, UIElement>();
        static readonly Queue<IScreen> _pendingViews = new Queue<IScreen>();
        static readonly DispatcherTimer _timer = new DispatcherTimer();

        public static UIElement Locate(object viewModel,bool isDialog)
        {
            // Every "Model" in the name is removed and the result is cut at the first comma. For
            // example, Zalvodor.ViewModels.ShellViewModel, Zalvodor, ... becomes
            // Zalvodor.Views.ShellView.
            string viewName = viewModel.GetType().AssemblyQualifiedName.Replace("Model", string.Empty);
            if(viewName.IndexOf(',') >= 0) viewName = viewName.Substring(0, viewName.IndexOf(','));
            // With no assembly name given, Type.GetType searches only the calling assembly and
            // mscorlib.
            var viewType = Type.GetType(viewName);
            
            if (viewType == null)
            {
                throw new Exception("Framework: Could not find view: " + viewName);
            }

            // Dialogs always get a new view instance, and only non-dialog views are read from or
            // added to the cache.
            if (!isDialog && _views.ContainsKey(viewType))
                return _views[viewType];
            
            var view = (UIElement)Activator.CreateInstance(viewType);

            if (!isDialog && !(view is Window))
                _views.Add(viewType, view);

            if (view is Control && viewModel is IScreen)
            {
                var screen = (IScreen)viewModel;
                ((Control)view).Loaded += (sender, args) => OnLoaded(screen);
            }

            return view;
        }

        static void TimerOnTick(object sender, EventArgs eventArgs)
        {
            if (_pendingViews.Count == 0)
            {
                _timer.Stop();
                return;
            }

            var dkScreen = _pendingViews.Dequeue();
            // Marks the screen whose view loaded earliest; the conductor's timer waits on this
            // flag.
            dkScreen.IsViewLoaded = true;

            if (_pendingViews.Count == 0)
            {
                _timer.Stop();
            }
        }

        static void OnLoaded(IScreen screen)
        {
            _pendingViews.Enqueue(screen);

            if (!_timer.IsEnabled)
            {
                _timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                _timer.IsEnabled = true;
                _timer.Tick -= TimerOnTick;
                _timer.Tick += TimerOnTick;
            }

            // The timer is started only for the first queued screen; later screens wait in the
            // queue.
            if(_pendingViews.Count == 1)
                _timer.Start();
        }

        public static UIElement Locate(object viewModel)
        {
            return Locate(viewModel,false);
        }
    }
}
