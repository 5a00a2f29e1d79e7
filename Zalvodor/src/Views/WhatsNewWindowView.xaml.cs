/*
 * A window whose what's-new area is bound to the IWhatsNewContent that the static Container
 * provides when the window is created.
 */
using System.Windows;
using Zalvodor.Contracts;
using Zalvodor.Framework;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for WhatsNewWindowView.xaml
    /// </summary>
    public partial class WhatsNewWindowView : Window
    {
        public WhatsNewWindowView()
        {
            InitializeComponent();
            // This runs after InitializeComponent, which creates whatsNewContent; Container must
            // already be set up.
            whatsNewContent.DataContext = Container.Get<IWhatsNewContent>();
        }
    }
}
