/*
 * Shell base that keeps one active screen and its child screen. Activating a different screen
 * first asks the current one whether it can close, then deactivates it, takes the new screen's
 * child screen, activates the new one and notifies the bindings. A 250 ms dispatcher timer then
 * polls until the active screen's view reports loaded, and it calls AfterActivate once. Activating
 * the current screen again only calls OnReactivation.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Threading;
using Zalvodor.Core;
using Zalvodor.Framework;
using Zalvodor.ViewModels;

namespace Zalvodor.Framework
{
    public class ScreenConductor : ViewModelBase, IShell
    {
        private IScreen _activeItem;
        readonly IChildScreen _nullChildScreen;
        readonly DispatcherTimer _timer = new DispatcherTimer();

        private IChildScreen _childScreen;

        public ScreenConductor()
        {
            _nullChildScreen = new NullChildScreenViewModel(new NullDkScreenViewModel());
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            _timer.Tick += TimerOnTick;
            _timer.IsEnabled = true;
        }

        void TimerOnTick(object sender, EventArgs eventArgs)
        {
            // Keeps ticking until ViewLocator's Loaded handling has marked the view as loaded.
            if(_activeItem == null || !_activeItem.IsViewLoaded)
                return;

            _timer.Stop();
            _activeItem.AfterActivate();
        }

        public IScreen ActiveItem
        {
            get { return _activeItem; }
            set { ActivateItem(value); }
        }

        public IChildScreen ChildScreen
        {
            get { return _childScreen; }
            set {
                // A null child screen is replaced by a placeholder, so bindings always have an
                // object to show.
                _childScreen = value ?? _nullChildScreen;
                NotifyOfPropertyChange(() => ChildScreen);
            }
        }

        public void ActivateItem(IScreen screen)
        {
            if (screen == null) return;
            if (screen.Equals(_activeItem))
            {
                screen.OnReactivation();
                return;
            }

            // If CanClose refuses, the current screen stays active and the request is dropped.
            if (_activeItem != null && !_activeItem.CanClose()) return;
            if (_activeItem != null)
                _activeItem.IsActive = false;

            // The child screen is set before activation, so the new screen's child is in place
            // when its Activated handlers run.
            ChildScreen = screen.ChildScreen;
            LogHelper.Log(LogLevel.Info, ">>> Activating Screen: " + screen.GetType());
            screen.IsActive = true;
            screen.Activate();
            _activeItem = screen;
            NotifyOfPropertyChange(() => ActiveItem);
            _timer.Start();
        }

        public bool IsBusy { get; set; }
        
        public virtual bool CanClose()
        {
            return true;
        }
    }
}
