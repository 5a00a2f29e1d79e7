using System.Windows.Controls;

namespace Zalvodor.Views
{
    /// <summary>
    /// Interaction logic for EnterLicenseKeyView.xaml
    /// </summary>
    public partial class EnterLicenseKeyView : UserControl
    {
        public EnterLicenseKeyView()
        {
            InitializeComponent();
        }
    }
}
