/*
 * Abstract base for the console's main screens that combines activation, refresh and closing with
 * the data needed to print a report. Activate refreshes the bindings and then raises Activated on
 * the UI thread, and Refresh only notifies while the screen is active. The shell comes from a MEF
 * import, while product data and the window manager come from the static Container, so the
 * container must be composed first. The report members default to the type name and to null data
 * sources and parameters for screens that print nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.ViewModels;
using Microsoft.Reporting.WinForms;

namespace Zalvodor.Framework
{
    public abstract class DkScreen : ViewModelBase, IScreen, IPrintInfo
    {
        [Import]
        private IShell _shell;

        public bool IsActive { get; set; }
        public bool IsViewLoaded { get; set; }

        public virtual void OnReactivation() { }

        public bool IsTrialware
        {
            // The exported IProductData must be a ProductData instance, because the cast result is
            // used directly.
            get { return (Container.Get<IProductData>() as ProductData).IsTrialware; }
        }

        public virtual IChildScreen ChildScreen { get; protected set; }

        private Action _activated;
        public event Action Activated
        {
            add { _activated += value; }
            remove { _activated -= value; }
        }

        public virtual void Activate()
        {
            Refresh();
            // _activated is null when nothing has subscribed, and OnUIThread skips a null action.
            _activated.OnUIThread();
        }

        public virtual void AfterActivate()
        {
            
        }

        public virtual void AutoRefresh() { Refresh(); }

        public virtual void Refresh()
        {
            if (IsActive) NotifyAllPropertiesChange();
        }

        public ShellViewModel Shell
        {
            get { return (ShellViewModel)_shell; }
        }

        public virtual string HelpTopic
        {
            get { return "Welcome.htm"; }
        }

        public virtual bool CanClose()
        {
            return true;
        }

        public void TryClose()
        {
            Execute.OnUIThread(()=>{
                // Runs on the UI thread because closing a window must happen on the dispatcher
                // that owns it.
                var _manager = Container.Get<IWindowManager>();
                _manager.CloseWindow(this);
            });
        }


        public virtual String ReportName
        {
            get { return GetType().Name; }
        }
        public virtual String ReportSaveName
        {
            get { return GetType().Name; }
        }
        public virtual List<ReportDataSource> ReportDataSources
        {
            get
            {
                return null;
            }
        }
        public virtual List<ReportParameter> ReportParameters
        {
            get {
                return null;
            }

        }
    }
}
