/*
 * Returns to the home page when the button's handler runs: an embedded view model hands this to
 * its shell, while a standalone view walks up its parents to the hosting Window and closes it with
 * a true dialog result.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Zalvodor.Views
{
    public partial class WhatsNewContentView : UserControl
    {
        public WhatsNewContentView()
        {
            this.InitializeComponent();
        }
        
        protected void ShowHomePage(object sender, EventArgs e)
        {
            // The cast throws if DataContext holds another type.
            ViewModels.WhatsNewContentViewModel dataContext = (ViewModels.WhatsNewContentViewModel)this.DataContext;
            if (dataContext.IsEmbedded)
            {
                dataContext.Shell.ShowHomePage();
            }
            else
            {
                FrameworkElement parent = (FrameworkElement)this.Parent;
                Window window = parent as Window;
                // Stops at the first Window ancestor, or when the chain ends in null.
                while ((window == null) && (parent != null))
                {
                    parent = (FrameworkElement)parent.Parent;
                    window = parent as Window;
                }

                if ((parent != null)  && (window != null))
                {
                    window.DialogResult = true;
                    window.Close();
                }
            }
        }
    }
}
